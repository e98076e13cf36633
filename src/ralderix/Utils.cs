using System;
using System.Collections.Generic;
using System.Globalization;
using UnityEngine;

namespace ralderix
{
    /// <summary>
    /// Text and time helpers. Not static, so that the game's IdleDefense.Utils can extend it and
    /// bare Utils calls inside the game reach these too.
    /// </summary>
    public class Utils
    {
        public static string formatString(string pFormat, params object[] pArgs)
        {
            return string.Format(pFormat, pArgs);
        }

        /// <summary>
        /// Groups thousands: 125000 gives "125,000".
        /// </summary>
        public static string formatDollarNumber(long pValue)
        {
            return pValue.ToString("#,##0", CultureInfo.InvariantCulture);
        }

        /// <summary>
        /// "RRGGBB" or "RRGGBBAA", either case; without alpha the colour is opaque.
        /// </summary>
        public static Color hexToColor(string pHex)
        {
            byte r = byte.Parse(pHex.Substring(0, 2), NumberStyles.HexNumber);
            byte g = byte.Parse(pHex.Substring(2, 2), NumberStyles.HexNumber);
            byte b = byte.Parse(pHex.Substring(4, 2), NumberStyles.HexNumber);
            byte a = pHex.Length >= 8 ? byte.Parse(pHex.Substring(6, 2), NumberStyles.HexNumber) : (byte)255;
            return new Color32(r, g, b, a);
        }

        /// <summary>
        /// "01:02:03"; without pShowHours a time under an hour reads "02:03". Hours go past 24.
        /// </summary>
        public static string FormatTimeHHMMss(float pSeconds, bool pShowHours)
        {
            long total = Math.Max(0L, (long)pSeconds);
            long hours = total / 3600;
            if (hours > 0 || pShowHours)
            {
                return string.Format("{0:00}:{1:00}:{2:00}", hours, total / 60 % 60, total % 60);
            }
            return string.Format("{0:00}:{1:00}", total / 60 % 60, total % 60);
        }

        /// <summary>
        /// "1h 30m 5s"; parts that are 0 are left out unless pShowZero is set.
        /// </summary>
        public static string FormatTimeHMsFull(long pSeconds, bool pShowZero)
        {
            long[] values = { pSeconds / 3600, pSeconds / 60 % 60, pSeconds % 60 };
            string[] units = { "h", "m", "s" };
            List<string> parts = new List<string>();
            for (int i = 0; i < values.Length; i++)
            {
                if (values[i] != 0 || pShowZero)
                {
                    parts.Add(values[i] + units[i]);
                }
            }
            return string.Join(" ", parts);
        }

        /// <summary>
        /// Whole days first, as in "2d 03:04:05", then the rest as FormatTimeHHMMss.
        /// </summary>
        public static string FormatTimeDayHHMMss(float pSeconds, bool pShowHours = true)
        {
            long total = Math.Max(0L, (long)pSeconds);
            string time = FormatTimeHHMMss(total % 86400, pShowHours);
            return total >= 86400 ? string.Format("{0}d {1}", total / 86400, time) : time;
        }

        /// <summary>
        /// Splits "1.25K" into the leading number "1.25" and the rest "K".
        /// </summary>
        public static void SeparateStringAndNum(string pValue, out string pNumber, out string pString)
        {
            int i = 0;
            while (i < pValue.Length && (char.IsDigit(pValue[i]) || pValue[i] == '.' || pValue[i] == '-'))
            {
                i++;
            }
            pNumber = pValue.Substring(0, i);
            pString = pValue.Substring(i);
        }

        /// <summary>
        /// For a countdown of pPeriod seconds that ended pSeconds ago (pSeconds zero or negative,
        /// as a TimerTask reports it): the periods that have passed, the ended one included, and
        /// the seconds left to the next. A 2 hour period ended 3 hours ago gives 2 and 1 hour.
        /// </summary>
        public static KeyValuePair<int, long> calcModSeconds(long pPeriod, long pSeconds)
        {
            long overdue = -pSeconds;
            return new KeyValuePair<int, long>((int)(1 + overdue / pPeriod), pPeriod - overdue % pPeriod);
        }
    }
}
