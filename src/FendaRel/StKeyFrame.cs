/*
 * Holds one key frame: a ushort index, a rotation and LSVector center, scale, extents and two axis
 * directions.
 */
using System.Runtime.CompilerServices;
using UnityEngine;

namespace FendaRel
{
    public struct StKeyFrame
    {
        public LSVector rotation;

        public ushort frameIndex;

        public LSVector _center;
        public LSVector _realScale; //世界正方向大小（中心+范围）
        public LSVector _extents; //半宽高
        public LSVector _xAxis; //x轴世界方向（未裁剪）
        public LSVector _yAxis; //y轴世界方向（未裁剪）
    }
}
