namespace Common.Assets.Scripts.Common
{
    public static class Random
    {
        private static readonly System.Random Generator = new System.Random();

        /// <summary>
        /// True with the given chance in percent, e.g. IsTrigger(30) is true about 3 times in 10.
        /// </summary>
        public static bool IsTrigger(int percent)
        {
            return Generator.Next(100) < percent;
        }
    }
}
