using System;

/// <summary>
/// Cosine and sine of whole non-negative degrees, scaled by LSDefine.LS_COORD_SCALE, read from a table computed
/// once.
/// </summary>
public class LSAccurateTrigon
{
    private static readonly int[] cosTable = new int[360];
    private static readonly int[] sinTable = new int[360];

    static LSAccurateTrigon()
    {
        for (int i = 0; i < 360; i++)
        {
            double radian = i * Math.PI / 180;
            cosTable[i] = (int)Math.Round(Math.Cos(radian) * LSDefine.LS_COORD_SCALE);
            sinTable[i] = (int)Math.Round(Math.Sin(radian) * LSDefine.LS_COORD_SCALE);
        }
    }

    public static int Cos(int angle)
    {
        return cosTable[angle % 360];
    }

    public static int Sin(int angle)
    {
        return sinTable[angle % 360];
    }
}
