/*
 * Holds one key of an oriented box: rotation, centre, scale, half-extents and two local axes,
 * tagged with a frame index. Keys are read from and written to a binary stream in a fixed field
 * order, and two keys can be blended for a frame between them. The static Lerp returns a new key
 * and blends every field. The three ref overloads write into a key the caller supplies, clamp to b
 * at or past b's frame, and skip the fields that are equal in a and b.
 */
using System;
using System.IO;

namespace FendaRel
{
    [Serializable]
    public class KeyFrame : ISnapshotData
    {
        /// <summary>
        /// Copies every vector and the frame index; objectId is not copied, because the base
        /// initializer gives each new object its own Guid.
        /// </summary>
        public KeyFrame(KeyFrame other)
        {
            this.rotation = other.rotation;
            this.frameIndex = other.frameIndex;

            this._center = other._center;
            this._realScale = other._realScale;
            this._extents = other._extents;
            this._xAxis = other._xAxis;
            this._yAxis = other._yAxis;
        }

        public KeyFrame()
        {
            _realScale = LSVector.One;
        }

        /// <summary>
        /// Order and widths must match ToBinary: three vectors as Int32, the two axes as Int16,
        /// then the ushort frame index. _extents is not stored and is rebuilt here as half the
        /// scale.
        /// </summary>
        public KeyFrame(BinaryReader reader, ushort frameRate)
        {
            rotation = LSVector.Parse(reader, TypeCode.Int32);

            _center = LSVector.Parse(reader, TypeCode.Int32);
            _realScale = LSVector.Parse(reader, TypeCode.Int32);
            _xAxis = LSVector.Parse(reader, TypeCode.Int16);
            _yAxis = LSVector.Parse(reader, TypeCode.Int16);

            _extents = _realScale / 2;

            frameIndex = reader.ReadUInt16();
            // A nonzero frameRate rescales the index by LSDefine.LS_FRAME_RATE using integer
            // division, while 0 keeps it as stored. If LS_FRAME_RATE were 60, index 15 at rate 30
            // would become 15 * 60 / 30 = 30. The cast to ushort wraps results above 65535.
            if (frameRate != 0)
                this.frameIndex = (UInt16)(frameIndex * LSDefine.LS_FRAME_RATE / frameRate);
        }

        /// <summary>
        /// Writes the index after any rescaling, so reading it back with frameRate 0 keeps it, and
        /// a nonzero rate rescales it a second time.
        /// </summary>
        public void ToBinary(BinaryWriter writer)
        {
            rotation.ToBinary(writer, TypeCode.Int32);

            _center.ToBinary(writer, TypeCode.Int32);
            _realScale.ToBinary(writer, TypeCode.Int32);
            _xAxis.ToBinary(writer, TypeCode.Int16);
            _yAxis.ToBinary(writer, TypeCode.Int16);

            writer.Write(frameIndex);
        }

        public LSVector rotation;
        public ushort frameIndex;

        public LSVector _center; // 局部坐标系中的中点
        public LSVector _realScale; // 局部坐标系中的有向面积
        public LSVector _extents; // 局部坐标系中的范围
        public LSVector _xAxis; // 局部坐标系中的X轴（为避免精度损失和乘法损失，希望将其限定在单位内）
        public LSVector _yAxis;// 局部坐标系中的Y轴（为避免精度损失和乘法损失，希望将其限定在单位内）

        /// <summary>
        /// num counts the frames since a, and num2 is the span from a to b; both go to
        /// LSVector.Lerp. With a at 10, b at 20 and frameIndex 15, num is 5 and num2 is 10. There
        /// is no clamp at b, and _extents is blended directly rather than rebuilt from the scale.
        /// </summary>
        public static KeyFrame Lerp(KeyFrame a, KeyFrame b, int frameIndex)
        {
            int num = frameIndex - (int)a.frameIndex;
            int num2 = (int)b.frameIndex - (int)a.frameIndex;

            KeyFrame kf = new KeyFrame();

            if (num == 0)
            {
                kf.rotation = a.rotation;

                kf._center = a._center;
                kf._realScale = a._realScale;
                kf._extents = a._extents;
                kf._xAxis = a._xAxis;
                kf._yAxis = a._yAxis;
            }
            else
            {
                kf.rotation = LSVector.Lerp(ref a.rotation, ref b.rotation, num, num2);

                kf._center = LSVector.Lerp(ref a._center, ref b._center, num, num2);
                kf._realScale = LSVector.Lerp(ref a._realScale, ref b._realScale, num, num2);
                kf._extents = LSVector.Lerp(ref a._extents, ref b._extents, num, num2);
                kf._xAxis = LSVector.Lerp(ref a._xAxis, ref b._xAxis, num, num2);
                kf._yAxis = LSVector.Lerp(ref a._yAxis, ref b._yAxis, num, num2);
            }

            return kf;
        }

        /// <summary>
        /// kf must already hold valid values. When a and b have the same rotation, kf's rotation
        /// and axes are left as they were, and the same happens to its scale and extents when the
        /// scales match. Values that kf holds from another key would stay.
        /// </summary>
        public static void Lerp(KeyFrame a, KeyFrame b, int frameIndex, ref KeyFrame kf)
        {
            int num = frameIndex - a.frameIndex;
            int num2 = b.frameIndex - a.frameIndex;

            // When num is 0, kf becomes a copy of a. When num is at or past num2, kf becomes a
            // copy of b, so frames beyond b are never extrapolated. Every other case is blended,
            // including a negative num for a frame before a.
            if (num == 0)
            {
                kf.rotation = a.rotation;

                kf._center = a._center;
                kf._realScale = a._realScale;
                kf._extents = a._extents;
                kf._xAxis = a._xAxis;
                kf._yAxis = a._yAxis;
            }
            else if (num >= num2)
            {
                kf.rotation = b.rotation;

                kf._center = b._center;
                kf._realScale = b._realScale;
                kf._extents = b._extents;
                kf._xAxis = b._xAxis;
                kf._yAxis = b._yAxis;
            }
            else
            {
                kf._center = LSVector.Lerp(ref a._center, ref b._center, num, num2);

                // The axes follow this rotation check, so they are not blended when the rotations
                // match, even if the axes of a and b differ.
                if (a.rotation != b.rotation)
                {
                    kf.rotation = LSVector.Lerp(ref a.rotation, ref b.rotation, num, num2);
                    kf._xAxis = LSVector.Lerp(ref a._xAxis, ref b._xAxis, num, num2);
                    kf._yAxis = LSVector.Lerp(ref a._yAxis, ref b._yAxis, num, num2);
                }
                if (a._realScale != b._realScale)
                {
                    kf._realScale = LSVector.Lerp(ref a._realScale, ref b._realScale, num, num2);
                    // Rebuilds the extents as half the blended scale, the same relation the binary
                    // reader sets up.
                    kf._extents = kf._realScale / 2;
                }
            }
        }

        /// <summary>
        /// Gives the same result as the ref Lerp; only the order of its independent assignments
        /// differs.
        /// </summary>
        public static void LerpForBox(KeyFrame a, KeyFrame b, int frameIndex, ref KeyFrame kf)
        {
            int num = frameIndex - a.frameIndex;
            int num2 = b.frameIndex - a.frameIndex;

            if (num == 0)
            {
                kf.rotation = a.rotation;

                kf._center = a._center;
                kf._realScale = a._realScale;
                kf._extents = a._extents;
                kf._xAxis = a._xAxis;
                kf._yAxis = a._yAxis;
            }
            else if (num >= num2)
            {
                kf.rotation = b.rotation;

                kf._center = b._center;
                kf._realScale = b._realScale;
                kf._extents = b._extents;
                kf._xAxis = b._xAxis;
                kf._yAxis = b._yAxis;
            }
            else
            {
                if (a.rotation != b.rotation)
                {
                    kf.rotation = LSVector.Lerp(ref a.rotation, ref b.rotation, num, num2);
                    kf._xAxis = LSVector.Lerp(ref a._xAxis, ref b._xAxis, num, num2);
                    kf._yAxis = LSVector.Lerp(ref a._yAxis, ref b._yAxis, num, num2);
                }

                kf._center = LSVector.Lerp(ref a._center, ref b._center, num, num2);
                if (a._realScale != b._realScale)
                {
                    kf._realScale = LSVector.Lerp(ref a._realScale, ref b._realScale, num, num2);
                    kf._extents = kf._realScale / 2;
                }
            }
        }

        /// <summary>
        /// Also matches the ref Lerp: centre, scale and rotation are set in a different but
        /// independent order.
        /// </summary>
        public static void LerpForPoint(KeyFrame a, KeyFrame b, int frameIndex, ref KeyFrame kf)
        {
            int num = frameIndex - a.frameIndex;
            int num2 = b.frameIndex - a.frameIndex;

            if (num == 0)
            {
                kf.rotation = a.rotation;

                kf._center = a._center;
                kf._realScale = a._realScale;
                kf._extents = a._extents;
                kf._xAxis = a._xAxis;
                kf._yAxis = a._yAxis;
            }
            else if (num >= num2)
            {
                kf.rotation = b.rotation;

                kf._center = b._center;
                kf._realScale = b._realScale;
                kf._extents = b._extents;
                kf._xAxis = b._xAxis;
                kf._yAxis = b._yAxis;
            }
            else
            {
                kf._center = LSVector.Lerp(ref a._center, ref b._center, num, num2);

                if (a._realScale != b._realScale)
                {
                    kf._realScale = LSVector.Lerp(ref a._realScale, ref b._realScale, num, num2);
                    kf._extents = kf._realScale / 2;
                }
                if (a.rotation != b.rotation)
                {
                    kf.rotation = LSVector.Lerp(ref a.rotation, ref b.rotation, num, num2);
                    kf._xAxis = LSVector.Lerp(ref a._xAxis, ref b._xAxis, num, num2);
                    kf._yAxis = LSVector.Lerp(ref a._yAxis, ref b._yAxis, num, num2);
                }
            }
        }
    }
}
