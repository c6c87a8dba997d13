namespace XUtils
{
    /// <summary>
    /// Keeps the whole second shown by the timer text, so the text changes once a second.
    /// </summary>
    public static class Tools
    {
        static int seconds;

        public static void initTimeNumber(int ms)
        {
            seconds = ms / 1000;
        }

        public static bool CanUpdateTime(int ms)
        {
            if (ms / 1000 == seconds)
            {
                return false;
            }
            seconds = ms / 1000;
            return true;
        }

        public static string convertToMinuteTime()
        {
            return (seconds / 60).ToString("00") + ":" + (seconds % 60).ToString("00");
        }
    }
}
