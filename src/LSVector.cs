/*
 * Fixed-point 3D vector whose long components are real values times 10000, with integer
 * arithmetic, square roots from LSMathUtil, and binary read/write as 16-, 32- or 64-bit fields.
 * The +, -, scalar *, / operators, Scale and Lerp write into one static vecTemp and return it by
 * value. Products such as Dot, Cross and sqrMagnitude carry the scale squared. Callers that need
 * 1.0-based results divide by 10000, as Scale with a ratio and Normalize do.
 */
using System;
using System.IO;

public struct LSVector
{
    public long x;
    public long y;
    public long z;

    public static LSVector Zero
    {
        get
        {
            LSVector v3 = new LSVector();
            v3.x = 0;
            v3.y = 0;
            v3.z = 0;
            return v3;
        }
    }

    public static LSVector One
    {
        get
        {
            LSVector v3 = new LSVector();
            // 10000 is 1.0 at the coordinate scale.
            v3.x = 10000;
            v3.y = 10000;
            v3.z = 10000;
            return v3;
        }
    }

    public LSVector(long x, long y, long z)
    {
        this.x = x;
        this.y = y;
        this.z = z;
    }
    
    public LSVector(BinaryReader reader, TypeCode typeCode = TypeCode.Int32)
    {
        // Reads x, y, z in order as Int32 or Int16; any other TypeCode reads Int64, so it must
        // match the typeCode passed to ToBinary.
        if (typeCode == TypeCode.Int32)
        {
            x = reader.ReadInt32();
            y = reader.ReadInt32();
            z = reader.ReadInt32();
        }
        else if (typeCode == TypeCode.Int16)
        {
            x = reader.ReadInt16();
            y = reader.ReadInt16();
            z = reader.ReadInt16();
        }
        else
        {
            x = reader.ReadInt64();
            y = reader.ReadInt64();
            z = reader.ReadInt64();
        }
    }

    /// <summary>
    /// 解析
    /// </summary>
    /// <param name="array"></param>
    public void Parse(float[] array)
    {
        // Fills only as many components as the array has and leaves the rest unchanged. Each value
        // is scaled by 10000 and truncated through int, e.g. 1.25 becomes 12500.
        if (array.Length >= 1)
        {
            x = (int) (array[0] * LSDefine.LS_COORD_SCALE);
        }

        if (array.Length >= 2)
        {
            y = (int) (array[1] * LSDefine.LS_COORD_SCALE);
        }


        if (array.Length >= 3)
        {
            z = (int) (array[2] * LSDefine.LS_COORD_SCALE);
        }
    }

    public static LSVector Parse(BinaryReader reader, TypeCode typeCode = TypeCode.Int32)
    {
        // Same layout and TypeCode rule as the reading constructor, returned as a new value.
        LSVector ret;
        if (typeCode == TypeCode.Int32)
        {
            ret.x = reader.ReadInt32();
            ret.y = reader.ReadInt32();
            ret.z = reader.ReadInt32();
        }
        else if (typeCode == TypeCode.Int16)
        {
            ret.x = reader.ReadInt16();
            ret.y = reader.ReadInt16();
            ret.z = reader.ReadInt16();
        }
        else
        {
            ret.x = reader.ReadInt64();
            ret.y = reader.ReadInt64();
            ret.z = reader.ReadInt64();
        }

        return ret;
    }
    
    //// 转化为二进制流 ////
    public void ToBinary(BinaryWriter writer, TypeCode typeCode = TypeCode.Int32)
    {
        // The Int32 and Int16 branches cast each component and keep only its low bits when it does
        // not fit; any other TypeCode writes full longs.
        if (typeCode == TypeCode.Int32)
        {
            writer.Write((int) x);
            writer.Write((int) y);
            writer.Write((int) z);
        }
        else if (typeCode == TypeCode.Int16)
        {
            writer.Write((short) x);
            writer.Write((short) y);
            writer.Write((short) z);
        }
        else
        {
            writer.Write(x);
            writer.Write(y);
            writer.Write(z);
        }
    }

    public override string ToString()
    {
        return string.Format("({0}, {1}, {2})", x, y, z);
    }

    public bool IsZero()
    {
        return (x == 0 && y == 0 && z == 0);
    }

    public static LSVector operator +(LSVector a, LSVector b)
    {
        // Writes into the shared vecTemp and returns it by value, so the caller receives its own
        // copy.
        LSVector.vecTemp.x = a.x + b.x;
        LSVector.vecTemp.y = a.y + b.y;
        LSVector.vecTemp.z = a.z + b.z;
        return vecTemp;
    }

    public static LSVector operator -(LSVector a, LSVector b)
    {
        LSVector.vecTemp.x = a.x - b.x;
        LSVector.vecTemp.y = a.y - b.y;
        LSVector.vecTemp.z = a.z - b.z;
        return vecTemp;
    }

    public static bool operator ==(LSVector a, LSVector b)
    {
        // Exact component-wise comparison with no tolerance.
        bool x = a.x == b.x;
        bool y = a.y == b.y;
        bool z = a.z == b.z;
        return (x && y && z);
    }


    public static bool operator !=(LSVector a, LSVector b)
    {
        return !(a == b);
    }

    public static LSVector operator *(LSVector a, long d)
    {
        LSVector.vecTemp.x = a.x * d;
        LSVector.vecTemp.y = a.y * d;
        LSVector.vecTemp.z = a.z * d;
        return vecTemp;
    }
    
    
    public static LSVector operator *(LSVector a, float d)
    {
        // Each product is truncated toward zero by the long cast, e.g. 15 * 0.5 gives 7.
        LSVector.vecTemp.x = (long) (a.x * d);
        LSVector.vecTemp.y = (long) (a.y * d);
        LSVector.vecTemp.z = (long) (a.z * d);
        return vecTemp;
    }

    public static LSVector operator /(LSVector a, long d)
    {
        // Integer division truncates each component toward zero; a d of 0 throws
        // DivideByZeroException.
        LSVector.vecTemp.x = a.x / d;
        LSVector.vecTemp.y = a.y / d;
        LSVector.vecTemp.z = a.z / d;
        return vecTemp;
    }


    public static long Dot(LSVector a, LSVector b)
    {
        // The result is at the scale squared, e.g. (10000,0,0) with itself gives 100000000.
        return (a.x * b.x + a.y * b.y + a.z * b.z);
    }

    public static LSVector Cross(LSVector a, LSVector b)
    {
        LSVector v3;

        v3.x = a.y * b.z - a.z * b.y;
        v3.y = a.z * b.x - a.x * b.z;
        v3.z = a.x * b.y - a.y * b.x;
        return v3;
    }

    public static LSVector Scale(LSVector a, LSVector b)
    {
        LSVector.vecTemp.x = a.x * b.x;
        LSVector.vecTemp.y = a.y * b.y;
        LSVector.vecTemp.z = a.z * b.z;
        return vecTemp;
    }

    public static LSVector Scale(LSVector a, LSVector b, long ratio)
    {
        // Dividing by ratio removes one scale factor, e.g. 20000 * 5000 / 10000 = 10000, that is
        // 2.0 times 0.5 is 1.0.
        LSVector.vecTemp.x = a.x * b.x / ratio;
        LSVector.vecTemp.y = a.y * b.y / ratio;
        LSVector.vecTemp.z = a.z * b.z / ratio;
        return vecTemp;
    }

    public static LSVector Lerp(ref LSVector a, ref LSVector b, int m, int d)
    {
        // An m above d is capped to d so the result stops at b. The value moves m/d of the way,
        // multiplying before dividing, e.g. a.x 0, b.x 10000, m 3, d 4 gives 7500.
        if (m > d) m = d;

        LSVector.vecTemp.x = a.x + (b.x - a.x) * m / d;
        LSVector.vecTemp.y = a.y + (b.y - a.y) * m / d;
        LSVector.vecTemp.z = a.z + (b.z - a.z) * m / d;
        return vecTemp;
    }

    public static long Distance(LSVector a, LSVector b)
    {
        long m, n, p;

        m = a.x - b.x;
        n = a.y - b.y;
        p = a.z - b.z;

        // The sum of squares is at the scale squared, so its integer root returns to coordinate
        // units, e.g. (30000,40000,0) from the origin gives 50000.
        long v = LSMathUtil.u64_sqrt(m * m + n * n + p * p);
        return v;
    }

    public static long Magnitude(LSVector a)
    {
        return a.magnitude;
    }

    public long magnitude
    {
        get { return LSMathUtil.u64_sqrt(x * x + y * y + z * z); }
    }

    
    public static long SqrMagnitude(LSVector a)
    {
        return a.sqrMagnitude;
    }

    public long sqrMagnitude
    {
        get
        {
            return (x * x + y * y + z * z);
        }
    }


    public void Normalize(int ratio = LSDefine.LS_COORD_SCALE)
    {
        long magnitude = this.magnitude;
        // Rescales the vector to length ratio, which defaults to 10000, and leaves a zero vector
        // unchanged. Each component truncates, e.g. (30000,40000,0) becomes (6000,8000,0).
        if (magnitude > 0)
        {
            x = x * ratio / magnitude;
            y = y * ratio / magnitude;
            z = z * ratio / magnitude;
        }
    }

    public LSVector normalized
    {
        get
        {
            // Normalizes this instance itself and returns it, so reading the property on a
            // variable also rescales that variable.
            Normalize();
            return this;
        }
    }
    
    public LSVector convertFramed
    {
        get
        {
            LSVector result;
            // Divides each component by the current frame rate with truncation, e.g. 10000 at a
            // frame rate of 30 gives 333.
            result.x = x / LSDefine.LS_FRAME_RATE;
            result.y = y / LSDefine.LS_FRAME_RATE;
            result.z = z / LSDefine.LS_FRAME_RATE;
            return result;
        }
    }


    public static LSVector RotateAroundAxis(LSVector v3, LSVector axis, int angle)
    {
        LSVector r = axis;

        int cos, sin;
        // For negative angles it uses cos(-a) and -sin(-a), so LSAccurateTrigon only receives
        // non-negative angles.
        if (angle >= 0)
        {
            cos = LSAccurateTrigon.Cos(angle);
            sin = LSAccurateTrigon.Sin(angle);
        }
        else
        {
            cos = LSAccurateTrigon.Cos(-angle);
            sin = -LSAccurateTrigon.Sin(-angle);
        }

        LSVector p;
        // Applies the Rodrigues rotation matrix to v3. Diagonal entries are r_i r_i (1 - cos) +
        // cos and off-diagonal entries are r_i r_j (1 - cos) ± r_k sin. The formula treats cos,
        // sin and the axis as scaled by 10000, with each division by 10000 removing one extra
        // scale factor, so the axis should have length 10000.
        p.x = (r.x * r.x * (LSDefine.LS_COORD_SCALE - cos) / LSDefine.LS_COORD_SCALE / LSDefine.LS_COORD_SCALE + cos) * v3.x / LSDefine.LS_COORD_SCALE +
              (r.x * r.y * (LSDefine.LS_COORD_SCALE - cos) / LSDefine.LS_COORD_SCALE / LSDefine.LS_COORD_SCALE - r.z * sin / LSDefine.LS_COORD_SCALE) * v3.y / LSDefine.LS_COORD_SCALE +
              (r.x * r.z * (LSDefine.LS_COORD_SCALE - cos) / LSDefine.LS_COORD_SCALE / LSDefine.LS_COORD_SCALE + r.y * sin / LSDefine.LS_COORD_SCALE) * v3.z / LSDefine.LS_COORD_SCALE;

        p.y = (r.x * r.y * (LSDefine.LS_COORD_SCALE - cos) / LSDefine.LS_COORD_SCALE / LSDefine.LS_COORD_SCALE + r.z * sin / LSDefine.LS_COORD_SCALE) * v3.x / LSDefine.LS_COORD_SCALE +
              (r.y * r.y * (LSDefine.LS_COORD_SCALE - cos) / LSDefine.LS_COORD_SCALE / LSDefine.LS_COORD_SCALE + cos) * v3.y / LSDefine.LS_COORD_SCALE +
              (r.y * r.z * (LSDefine.LS_COORD_SCALE - cos) / LSDefine.LS_COORD_SCALE / LSDefine.LS_COORD_SCALE - r.x * sin / LSDefine.LS_COORD_SCALE) * v3.z / LSDefine.LS_COORD_SCALE;

        p.z = (r.x * r.z * (LSDefine.LS_COORD_SCALE - cos) / LSDefine.LS_COORD_SCALE / LSDefine.LS_COORD_SCALE - r.y * sin / LSDefine.LS_COORD_SCALE) * v3.x / LSDefine.LS_COORD_SCALE +
              (r.y * r.z * (LSDefine.LS_COORD_SCALE - cos) / LSDefine.LS_COORD_SCALE / LSDefine.LS_COORD_SCALE + r.x * sin / LSDefine.LS_COORD_SCALE) * v3.y / LSDefine.LS_COORD_SCALE +
              (r.z * r.z * (LSDefine.LS_COORD_SCALE - cos) / LSDefine.LS_COORD_SCALE / LSDefine.LS_COORD_SCALE + cos) * v3.z / LSDefine.LS_COORD_SCALE;

        return p;
    }

    [IgnoreSnapshot] 
    private static LSVector vecTemp = LSVector.Zero;//静态临时变量，避免创建过多的结构体

    public string GetPrintString()
    {
        // Same content as ToString but without spaces after the commas.
        return $"({x},{y},{z})";
    }
}
