/*
 * Declares how an object writes its state into a byte buffer and reads it back at a ref offset,
 * plus log module ids.
 */
using Debug = UnityEngine.Debug;

namespace FendaRel
{
    public interface ISnapshotable
    {
        void CaptureSnapshot(byte[] buffer, ref int offset);
        void RestoreSnapshot(byte[] buffer, ref int offset);
    }

    public enum LOGMODULE
    {
        ALL = 0, // 所有
        HOTUPDATE = 1, // 热更模块
        LOGIN = 2, // 登录模块
        BATTLE = 3, // 战斗模块
    }
}
