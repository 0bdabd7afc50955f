/*
 * Keeps a quantity as an integer scaled by mask, so it can be stored and replayed exactly, and
 * converts it to a per-second or per-frame amount using Config.FRAME_RATE. The float and double
 * constructors multiply by mask and truncate. A mask of zero or less makes the conversion
 * properties treat value as unscaled. Serialize, Deserialize and Overwrite all move value and then
 * mask.
 */
using libLockstep;
using FendaRel;
using System;

/// <summary>
/// 帧整形值,内部以整数存储并按帧率换算
/// 内部值value = targetFloat * mask
/// </summary>
public sealed class FrameCast : ISnapshotData
{
    /// <summary>内部值</summary>
    int value;
    /// <summary>表示内部value值拥有的精度范围</summary>
    int mask;

    public FrameCast(){}
    
    public FrameCast(int value, int mask = 0){this.value = value; this.mask = mask; }
    public FrameCast(float value, int mask){
        if (mask == 0) {throw new Exception("mask cannot be zero");}
        // The cast truncates toward zero: 1.75 with mask 100 stores 175, and -1.75 stores -175.
        this.value = (int)(value * mask);
        this.mask = mask;
    }
    public FrameCast(double value, int mask){
        if (mask == 0) {throw new Exception("mask cannot be zero");}
        this.value = (int)(value * mask);
        this.mask = mask;
    }

    /// <summary>
    /// Each access builds a new instance with mask 0, so changing one Empty never affects another.
    /// </summary>
    public static FrameCast Empty{get{return new FrameCast(0, 0);}}
    /// <summary>field value</summary>
    public int SRC_Value
    {
        get{return value;}
        set{this.value = value;}
    }
    /// <summary>转换后换算出的值，每秒</summary>
    public int Value{get{if (mask > 0) return value * Config.FRAME_RATE / mask; else return value * Config.FRAME_RATE;}}
    /// <summary>转换后换算出的值，每帧</summary>
    public int Divided{get{if (mask > 0) return value / mask / Config.FRAME_RATE; else return value / Config.FRAME_RATE;}}
// #Custom BEGIN
    public void Serialize(System.IO.BinaryWriter bw)
    {
        // This order must match Deserialize, which reads value first and mask second.
        bw.Write(value);
        bw.Write(mask);
    }

    public void Deserialize(System.IO.BinaryReader br)
    {
        value = br.ReadInt32();
        mask = br.ReadInt32();
    }
    
    public void Overwrite(FrameCast other)
    {
        value = other.value;
        mask = other.mask;
    }
// #Custom END
}
