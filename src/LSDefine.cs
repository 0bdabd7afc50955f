/// <summary>
/// Holds the fixed-point scale factors and limits shared by the lockstep math types, and converts
/// between seconds, milliseconds and simulation frames. The frame rate is read from
/// libLockstep.Config on every access, so it always reflects the current configuration. Coordinates
/// are integers scaled by 10000, so 1.5 units is stored as 15000.
/// </summary>
public class LSDefine
{
    public const int LS_COORD_SCALE = 10000;
    public const int LS_RATIO_BASE = 1000;
    public const float LS_COORD_SCALE_DEC = 0.0001f;
    public static int LS_TEN_RATE = 10;
    public static int LS_PERCENT_RATE = 100;
    public static int LS_THOUSAND_RATE = 1000;
    public static int LS_TEN_THOUSAND_RATE = 10000;

    public static int LS_FRAME_RATE
    {
        get { return libLockstep.Config.FRAME_RATE; }
    }

    public static readonly int GravityDef = 22000;
    public static readonly int PhysicsGravity = 107800;
    public static readonly ushort MAX_ATTACK_COUND = 35;
    public static readonly ushort MAX_EXTRADATA_COUNT = 20;
    public static readonly ushort MAX_CHANGESKILL_COUNT = 10;
    public static int CAMERA_WIDTH = 10;
    public static int CAMERA_WIDTH_HALF = 5;

    public static readonly byte GAME_FRAME_RATE = 60;
    
    public static int TimeToFrame(float fTime)
    {
        float frame = fTime * LS_FRAME_RATE;
        // A positive time shorter than one frame rounds up to 1 so it is not lost; otherwise the
        // cast truncates toward zero. For example, at a frame rate of 30, 0.02 s gives 0.6 and
        // returns 1, and 0.05 s gives 1.5 and also returns 1.
        return ((frame > 0 && frame < 1) ? 1 : (int) frame);
    }

    public static int TimeToFrame(int nSecond)
    {
        int frame = nSecond * LS_FRAME_RATE;
        return frame;
    }

    public static int MilliSecondToFrame(int millisecond)
    {
        // Multiplies before dividing so integer division loses less, e.g. 250 ms at a frame rate
        // of 30 is 7500 / 1000 = 7 frames.
        return millisecond * LS_FRAME_RATE / LS_RATIO_BASE;
    }

    public static float FrameToTime(int nFrame)
    {
        float time = (float)nFrame / (float)libLockstep.Config.FRAME_RATE;
        return time;
    }
}
