/*
 * Static helpers for millisecond timestamps, countdown text, flat JSON, capitalization and screen
 * size. Timestamps count milliseconds from the Unix epoch against local DateTime.Now rather than
 * UTC. ConvertTimeMillis rebuilds a DateTime of unspecified kind, so conversions round-trip in
 * local time.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Web;
using UnityEngine;

namespace RenteNor.Utils
{
    public class GameUtils
    {
        /// <summary>
        /// Computed in int arithmetic; 86,400,000 fits, so there is no overflow.
        /// </summary>
        public static long DAY_IN_MILLIS = 24 * 60 * 60 * 1000;
        public static long HOUR_IN_MILLIS = 60 * 60 * 1000;
        public static long MINUTE_IN_MILLIS = 60 * 1000;
        private static readonly DateTime Jan1st1970 = new DateTime(1970, 1, 1, 0, 0, 0);

        public GameUtils() { }

        public static long CurrentTimeMillis()
        {
            return (long)(DateTime.Now - Jan1st1970).TotalMilliseconds;
        }

        public static DateTime ConvertTimeMillis(long timeInMillis)
        {
            DateTime dtDateTime = new DateTime(1970, 1, 1, 0, 0, 0).AddMilliseconds(timeInMillis);
            return dtDateTime;
        }

        public static bool isSameDay(long timeInMillis)
        {
            // Zero is treated as "never set" and is never the same day.
            if (timeInMillis == 0)
            {
                return false;
            }

            DateTime dateTime1 = ConvertTimeMillis(timeInMillis);
            DateTime date = dateTime1.Date;
            return date.Equals(DateTime.Now.Date);
        }

        /// <summary>
        /// Returns the millisecond value of midnight on the given day, or on today when
        /// timeInMillis is 0; a time of 15:30 maps to 00:00 of the same day.
        /// </summary>
        public static long getTodayZeroTime(long timeInMillis = 0L)
        {
            DateTime dateTime1 = DateTime.Now;
            if (timeInMillis != 0)
            {
                dateTime1 = ConvertTimeMillis(timeInMillis);
            }

            return (long)(dateTime1.Date - Jan1st1970).TotalMilliseconds;
        }

        /// <summary>
        /// Splits the time into hours, minutes and seconds and drops leftover milliseconds. For
        /// example, 3,725,000 ms gives 1 hour, then 125,000 ms gives 2 minutes, then 5,000 ms gives
        /// 5 seconds, producing "01:02:05". Hours above 99 print all their digits.
        /// </summary>
        public static string formatLeftTime(long leftTime)
        {
            var hourLeft = (leftTime / HOUR_IN_MILLIS);
            leftTime -= HOUR_IN_MILLIS * hourLeft;

            var minLeft = (leftTime / MINUTE_IN_MILLIS);
            leftTime -= MINUTE_IN_MILLIS * minLeft;

            var secLeft = (leftTime / 1000);

            string hourStr = string.Empty;
            string minStr = string.Empty;
            string secStr = string.Empty;
            if (hourLeft == 0)
            {
                hourStr = "00";
            }
            else
            {
                hourStr = hourLeft < 10 ? "0" + hourLeft : hourLeft + "";
            }

            if (minLeft == 0)
            {
                minStr = "00";
            }
            else
            {
                minStr = minLeft < 10 ? "0" + minLeft : minLeft + "";
            }
            if (secLeft == 0)
            {
                secStr = "00";
            }
            else
            {
                secStr = secLeft < 10 ? "0" + secLeft : secLeft + "";
            }

            return string.Format("{0}:{1}:{2}", hourStr, minStr, secStr);
        }

        public static string DictionaryToJson(Dictionary<string, string> dict)
        {
            // Keys and values are escaped for JSON string literals and always written as strings;
            // an empty dictionary gives "{}".
            var entries = dict.Select(d =>
                string.Format("\"{0}\": \"{1}\"", HttpUtility.JavaScriptStringEncode(d.Key), HttpUtility.JavaScriptStringEncode(d.Value)));
            return "{" + string.Join(",", entries.ToArray()) + "}";
        }

        public static string Capitialize(string s)
        {
            // Check for empty string.  
            if (string.IsNullOrEmpty(s))
            {
                // Null and empty input both give an empty string.
                return string.Empty;
            }
            // Return char and concat substring.  
            return char.ToUpper(s[0]) + s.Substring(1);
        }

        public static float screenBoundsWidth()
        {
            return Screen.width;
        }

        public static float screenBoundsHeight()
        {
            return Screen.height;
        }
    }
}
