/*
 * Checks the fixed-point lockstep types. It covers keyframe binary round trips and interpolation,
 * and integer vector arithmetic in which 10000 acts as 1.0, as the Scale and Normalize results
 * show. It also covers the square-root, angle-wrap and bit helpers, the frame-time conversions,
 * and FrameCast's serialise, overwrite and snapshot paths. Every expected value is an exact
 * integer, so rounding in the code under test shows up as a failure.
 */
using System.Collections.Generic;
using System.IO;
using FendaRel;
using Xunit;

public class LockstepTests
{
    /// <summary>
    /// Center, scale and extents all derive from two numbers; extents are half the scale, and the
    /// axes are unit x and y at 10000.
    /// </summary>
    static KeyFrame Frame(ushort index, long x, long scale, long rotation)
    {
        return new KeyFrame
        {
            frameIndex = index,
            rotation = new LSVector(rotation, 0, 0),
            _center = new LSVector(x, -x, 2 * x),
            _realScale = new LSVector(scale, scale, scale),
            _extents = new LSVector(scale / 2, scale / 2, scale / 2),
            _xAxis = new LSVector(10000, 0, 0),
            _yAxis = new LSVector(0, 10000, 0),
        };
    }

    [Fact]
    public void KeyFrameBinaryRoundTripRescalesFrameIndex()
    {
        KeyFrame kf = Frame(60, 1234, 20000, 90);
        MemoryStream stream = new MemoryStream();
        kf.ToBinary(new BinaryWriter(stream));
        stream.Position = 0;

        // Reading with 60 turns the written index 60 into 30, while the other fields come back
        // unchanged.
        KeyFrame read = new KeyFrame(new BinaryReader(stream), 60);

        Assert.Equal(kf.rotation, read.rotation);
        Assert.Equal(kf._center, read._center);
        Assert.Equal(kf._realScale, read._realScale);
        Assert.Equal(kf._xAxis, read._xAxis);
        // Extents come back as 10000, half of the 20000 scale.
        Assert.Equal(new LSVector(10000, 10000, 10000), read._extents);
        Assert.Equal(30, read.frameIndex);
        // The reader consumes exactly the bytes ToBinary wrote, leaving nothing after them.
        Assert.Equal(stream.Length, stream.Position);
    }

    [Fact]
    public void KeyFrameLerpsBetweenFrames()
    {
        KeyFrame a = Frame(10, 0, 10000, 0);
        KeyFrame b = Frame(20, 1000, 30000, 0);

        // Frame 15 is halfway from 10 to 20, so center x goes from 0 to 1000 and lands on 500,
        // with y and z following as -500 and 1000.
        KeyFrame mid = KeyFrame.Lerp(a, b, 15);
        Assert.Equal(new LSVector(500, -500, 1000), mid._center);
        // Scale goes from 10000 to 30000, so the midpoint is 20000, and half of that gives extents
        // of 10000.
        Assert.Equal(new LSVector(10000, 10000, 10000), mid._extents);

        // Into a frame: equal rotations leave kf's own rotation; extents follow half the scale.
        KeyFrame kf = Frame(0, 0, 0, 45);
        KeyFrame.LerpForBox(a, b, 15, ref kf);
        Assert.Equal(new LSVector(45, 0, 0), kf.rotation);
        Assert.Equal(new LSVector(20000, 20000, 20000), kf._realScale);
        Assert.Equal(new LSVector(10000, 10000, 10000), kf._extents);
        // Frame 25 lies past b at 20, and the center comes out as b's.
        KeyFrame.LerpForPoint(a, b, 25, ref kf);
        Assert.Equal(b._center, kf._center);
        // Frame 10 equals a, so the scale is a's, while kf keeps its own frameIndex 0.
        KeyFrame.Lerp(a, b, 10, ref kf);
        Assert.Equal(a._realScale, kf._realScale);
        Assert.Equal(0, kf.frameIndex);
    }

    [Fact]
    public void FixedPointVectorMath()
    {
        LSVector a = new LSVector(1, 2, 3);
        LSVector b = new LSVector(4, 5, 6);
        Assert.Equal(new LSVector(5, 7, 9), a + b);
        Assert.Equal(new LSVector(-3, -3, -3), a - b);
        // 1*4 + 2*5 + 3*6 = 32.
        Assert.Equal(32, LSVector.Dot(a, b));
        // (2*6 - 3*5, 3*4 - 1*6, 1*5 - 2*4) = (-3, 6, -3).
        Assert.Equal(new LSVector(-3, 6, -3), LSVector.Cross(a, b));
        // Componentwise product divided by the third argument: 20000 * 5000 / 10000 = 10000.
        Assert.Equal(new LSVector(10000, 0, 0), LSVector.Scale(new LSVector(20000, 0, 0), new LSVector(5000, 0, 0), 10000));
        Assert.Equal(5, LSVector.Distance(LSVector.Zero, new LSVector(3, 4, 0)));
        LSVector n = new LSVector(30000, 40000, 0);
        n.Normalize();
        // (30000, 40000) has length 50000; scaling it to length 10000 gives 6000 and 8000.
        Assert.Equal(new LSVector(6000, 8000, 0), n);
        LSVector from = LSVector.Zero, to = new LSVector(10000, 0, 0);
        // 1 of 4 moves a quarter of the way: 10000 / 4 = 2500.
        Assert.Equal(new LSVector(2500, 0, 0), LSVector.Lerp(ref from, ref to, 1, 4));

        // Turning unit x by 90 about z gives unit y, and by -90 gives negative y.
        Assert.Equal(new LSVector(0, 10000, 0), LSVector.RotateAroundAxis(new LSVector(10000, 0, 0), new LSVector(0, 0, 10000), 90));
        Assert.Equal(new LSVector(0, -10000, 0), LSVector.RotateAroundAxis(new LSVector(10000, 0, 0), new LSVector(0, 0, 10000), -90));

        MemoryStream stream = new MemoryStream();
        new LSVector(-7, 8, -9).ToBinary(new BinaryWriter(stream), System.TypeCode.Int16);
        stream.Position = 0;
        Assert.Equal(new LSVector(-7, 8, -9), LSVector.Parse(new BinaryReader(stream), System.TypeCode.Int16));
    }

    [Fact]
    public void MathUtilities()
    {
        Assert.Equal(12, LSMathUtil.u32_sqrt(144));
        Assert.Equal(1L << 20, LSMathUtil.u64_sqrt(1L << 40));
        // Wraps by 360: -30 + 360 = 330 and 370 - 360 = 10.
        Assert.Equal(330, LSMathUtil.FormatAngle(-30));
        Assert.Equal(10, LSMathUtil.FormatAngle(370));
        Assert.Equal(new LSVector(6000, 8000, 0), LSMathUtil.Lerp_Custom(LSVector.Zero, new LSVector(30000, 40000, 0), new LSVector(10000, 10000, 10000)));
        // With equal ends the result is the angle wrapped as above, so -30 becomes 330.
        Assert.Equal(new LSVector(330, 0, 0), LSMathUtil.LerpAngle_Custom(new LSVector(-30, 0, 0), new LSVector(-30, 0, 0), LSVector.One));
        // Only the low 32 bits are kept: 0x100000005 loses its high 1 and gives 5, and -1 gives
        // all ones, 4294967295.
        Assert.Equal(5u, LSMathUtil.BitConvertUInt32(0x100000005L));
        Assert.Equal(4294967295u, LSMathUtil.BitConvertUInt32(-1));
    }

    [Fact]
    public void FrameTimingAndFrameCast()
    {
        // A short time rounds up to 1 frame rather than 0; 2 seconds is 60 frames, so 500 ms gives
        // 15 and 15 frames gives 0.5 s.
        Assert.Equal(1, LSDefine.TimeToFrame(0.01f));
        Assert.Equal(60, LSDefine.TimeToFrame(2));
        Assert.Equal(15, LSDefine.MilliSecondToFrame(500));
        Assert.Equal(0.5f, LSDefine.FrameToTime(15));

        FrameCast cast = new FrameCast(90, 3);
        Assert.Equal(900, cast.Value);
        Assert.Equal(300, new FrameCast(9000f, 10).Divided);
        Assert.Equal(2, new FrameCast(60).Divided);

        MemoryStream stream = new MemoryStream();
        cast.Serialize(new BinaryWriter(stream));
        stream.Position = 0;
        FrameCast read = new FrameCast();
        read.Deserialize(new BinaryReader(stream));
        Assert.Equal(900, read.Value);

        FrameCast copy = FrameCast.Empty;
        copy.Overwrite(cast);
        Assert.Equal(900, copy.Value);

        // The ignore list is set before capture, since capture runs through the snapshot manager.
        SnapshotManager.SetIgnoreTypeList(new List<System.Type>());
        byte[] buffer = SnapshotUtils.CaptureToBuffer(cast);
        FrameCast restored = new FrameCast();
        int offset = 0;
        restored.RestoreSnapshot(buffer, ref offset);
        Assert.Equal(900, restored.Value);
    }
}
