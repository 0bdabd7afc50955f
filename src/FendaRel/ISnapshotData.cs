/*
 * Gives each instance its own Guid when it is constructed. SnapshotUtils writes the object to a
 * byte buffer and reads it back, moving a running offset; Overwrite_Custom is an empty virtual
 * hook.
 */
using System;

namespace FendaRel
{
    [Serializable]
    public class ISnapshotData : ISnapshotable
    {
        public Guid objectId { get; } = Guid.NewGuid();

        public void CaptureSnapshot(byte[] buffer, ref int offset)
        {
            SnapshotUtils.CaptureToBuffer(this, buffer, ref offset);
        }

        public void RestoreSnapshot(byte[] buffer, ref int offset)
        {
            SnapshotUtils.RestoreFromBuffer(this, buffer, ref offset);
        }

        public virtual void Overwrite_Custom(ISnapshotData other)
        {
            return;
        }
    }
}
