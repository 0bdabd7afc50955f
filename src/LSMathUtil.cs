/*
 * Integer and float helpers for deterministic math: absolute values, integer square roots computed
 * bit by bit, a clamped float lerp, angle wrapping, and reading the first four bytes of an integer
 * as a 32-bit value. Lerp_Custom and LerpAngle_Custom step from a point along the direction toward
 * a target. They rely on LSVector normalization to length 10000 and on Scale dividing by that same
 * 10000.
 */
using System;

public class LSMathUtil
{
    public static long Abs(long value)
    {
        return (value < 0 ? -value : value);
    }

    public static int Abs(int value)
    {
        return (value < 0 ? -value : value);
    }

    // sqrt(val)   
    public static int u32_sqrt(int val)
    {
        // Digit-by-digit square root: each pass tests the next even bit from bit 30 down and
        // subtracts it when it fits, while res shifts right to build the root. The result is
        // floor(sqrt(val)), e.g. 10 gives 3. A negative input never fits and yields 0.
        int res = 0;
        for (int i = 0; i < 32; i += 2)
        {
            int val3 = (1 << 30 - i);
            if (val3 + res <= val)
            {
                val -= val3 + res;
                res = (res >> 1) | val3;
            }
            else
            {
                res = (res >> 1);
            }
        }
        return res;
    }

    // sqrt(val)   
    public static long u64_sqrt(long val)
    {
        // Same method as u32_sqrt over 64-bit values, starting from bit 62.
        long res = 0;
        for (int i = 0; i < 64; i += 2)
        {
            long val3 = (1L << 62 - i);
            if (val3 + res <= val)
            {
                val -= val3 + res;
                res = (res >> 1) | val3;
            }
            else
            {
                res = (res >> 1);
            }
        }
        return res;
    }

    public static float Lerp(float a, float b, float t)
    {
        return a + (b - a) * Clamp01(t);
    }


    public static float Clamp01(float value)
    {
        if (value < 0)
        {
            return 0;
        }

        if (value > 1)
        {
            return 1;
        }

        return value;
    }
    

    public static LSVector Lerp_Custom(LSVector from, LSVector to, LSVector t)
    {
        // normalized rescales the difference to length 10000, so Scale with ratio 10000 moves each
        // axis by t times the unit direction. For example, from (0,0,0) to (20000,0,0) with t.x =
        // 5000 gives (5000,0,0). The step is not clamped at the target.
        LSVector leftVector = (to - from).normalized;
        return from + LSVector.Scale(leftVector, t, LSDefine.LS_COORD_SCALE);
    }

    

    public static LSVector LerpAngle_Custom(LSVector from, LSVector to, LSVector t)
    {
        // Each component is wrapped with FormatAngle before the direction is taken, e.g. -90
        // becomes 270 and 370 becomes 10.
        from.x = FormatAngle((int) from.x, 360);
        from.y = FormatAngle((int) from.y, 360);
        from.z = FormatAngle((int) from.z, 360);
        
        to.x = FormatAngle((int) to.x, 360);
        to.y = FormatAngle((int) to.y, 360);
        to.z = FormatAngle((int) to.z, 360);
        
        
        LSVector leftVector = (to - from).normalized;
        return from + LSVector.Scale(leftVector, t, LSDefine.LS_COORD_SCALE);
    }

    public static int FormatAngle(float angle, int formatAngle = 360)
    {
        if (angle >= -0.00001 && angle <= 0.00001)
        {
            return 0;
        }
        
        // Truncates toward zero, then wraps. Values below 1 gain formatAngle until they are
        // positive, and values above formatAngle lose it until they are below it. For example, 0.5
        // truncates to 0 and returns 360, while inputs within 0.00001 of zero return 0 before this
        // step.
        int result = (int) angle;
        if (result < 1)
        {
            while (true)
            {
                result += formatAngle;
                if (result > 0)
                {
                    break;
                }
            }
        }
        else if (result > formatAngle)
        {
            while (true)
            {
                result -= formatAngle;
                if (result < formatAngle)
                {
                    break;
                }
            }
        }
        
        return result;
    }

    public static uint BitConvertUInt32(long l)
    {
        // GetBytes gives the value's bytes in machine order and ToUInt32 reads the first four,
        // which on little-endian machines are the low 32 bits, e.g. 0x100000005 gives 5.
        return BitConverter.ToUInt32(BitConverter.GetBytes(l), 0);
    }
    
    public static int BitConvertInt32(long l)
    {
        return BitConverter.ToInt32(BitConverter.GetBytes(l), 0);
    }

    public static uint BitConvertUInt32(int value)
    {
        return BitConverter.ToUInt32(BitConverter.GetBytes(value), 0);
    }
    
}
