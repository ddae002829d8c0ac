/*
 * Formats DateTime values as compact digit strings through one lazily created shared instance.
 */
using System;

namespace SoldeVex.PriveBex.Core.Util
{
    public class DateConverter
    {
        private static DateConverter instance = null;
        public static DateConverter Instance
        {
            get
            {
                if (instance == null)
                    instance = new DateConverter();

                return instance;
            }
        }
        public string DatetimeToDateStrDB8(DateTime dt)
        {
            // Eight digits: a four-digit year, then a two-digit month and a two-digit day.
            return dt.ToString("yyyyMMdd");
        }
        public string DatetimeToDateStrDB14(DateTime dt)
        {
            // Adds 24-hour hours, minutes and seconds, giving fourteen digits.
            return dt.ToString("yyyyMMddHHmmss");
        }
    }
}
