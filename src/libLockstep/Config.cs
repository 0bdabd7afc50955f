namespace libLockstep
{
    public class Config
    {
        /// <summary>
        /// Lockstep frames per second.
        /// </summary>
        public const int FRAME_RATE = 30;
    }
}
