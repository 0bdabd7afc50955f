/*
 * Declares native functions linked into the app binary itself ("__Internal") for oriented-box
 * tests and keyframe interpolation. Each box is passed by reference as a center, three axes and
 * extents. Intersects also hands back a log string through outLog.
 */
using System;
using System.Runtime.InteropServices;
using UnityEngine;
using FendaRel;
public class LSBoxIntersects
{
    public static StringHelper strLog = new StringHelper();

    // An explicit static constructor makes the first native call initialize strLog, which
    // registers the string callback.
    static LSBoxIntersects() { }

	[DllImport("__Internal")]
	public static extern bool Intersects(
		ref LSVector _center_src, ref LSVector _xAxis_src, ref LSVector _yAxis_src, ref LSVector _zAxis_src, ref LSVector _extents_src, 
		ref LSVector _center_dst, ref LSVector _xAxis_dst, ref LSVector _yAxis_dst, ref LSVector _zAxis_dst, ref LSVector _extents_dst, 
		ref string outLog);

    /// <summary>
    /// Takes two keyframes, each with a frame index, rotation, center, scale, extents and two axes,
    /// plus the frame to interpolate. The result comes back as an StKeyFrame by value.
    /// </summary>
    [DllImport("__Internal")]
    public static extern StKeyFrame Lerp(
        UInt16 a_frameIndex, ref LSVector a_rotation, ref LSVector a_center, ref LSVector a_realScale, ref LSVector a_extents, 
        ref LSVector a_xAxis, ref LSVector a_yAxis, 
        UInt16 b_frameIndex, ref LSVector b_rotation, ref LSVector b_center, ref LSVector b_realScale, ref LSVector b_extentb, 
        ref LSVector b_xAxis, ref LSVector b_yAxis, 
        UInt16 frameIndex);
}
