using System;

namespace Soltario
{
    public static class Utils
    {
        /// <summary>
        /// Unix time in whole seconds.
        /// </summary>
        public static int ConvertToTimestamp(DateTime value)
        {
            return (int)(value.ToUniversalTime() - new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc)).TotalSeconds;
        }
    }
}
