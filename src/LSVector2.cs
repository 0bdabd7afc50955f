/// <summary>
/// Two-component counterpart of LSVector holding long x and y, with a Zero property and a static
/// scratch field of the same kind.
/// </summary>
public struct LSVector2
{
    public long x;
    public long y;

    public static LSVector2 Zero
    {
        get
        {
            LSVector2 v2 = new LSVector2();
            v2.x = 0;
            v2.y = 0;
            return v2;
        }
    }

    public LSVector2(long x, long y)
    {
        this.x = x;
        this.y = y;
    }

    [IgnoreSnapshot] 
    private static LSVector2 vecTemp = LSVector2.Zero;
}
