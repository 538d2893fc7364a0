using System;

namespace IS.DaldeNia.Platform.Common
{
    public static class DateHelper
    {
        /// <summary>
        /// The earliest date the register keeps; earlier dates count as unknown.
        /// </summary>
        public static readonly DateTime TaltatorBeginDate = new DateTime(1900, 1, 1);

        public static DateTime StartOfDay(this DateTime date)
        {
            return date.Date;
        }

        public static DateTime? StartOfDay(DateTime? date)
        {
            return date.HasValue ? StartOfDay(date.Value) : (DateTime?)null;
        }

        /// <summary>
        /// The last moment of the day that SQL Server's datetime holds (23:59:59.997).
        /// </summary>
        public static DateTime EndOfDay(this DateTime date)
        {
            return date.Date.AddDays(1).AddMilliseconds(-3);
        }

        public static DateTime? EndOfDay(DateTime? date)
        {
            return date.HasValue ? EndOfDay(date.Value) : (DateTime?)null;
        }

        /// <summary>
        /// Refuses a date earlier than TaltatorBeginDate.
        /// </summary>
        public static void CheckTaltatorDate(DateTime date)
        {
            if (date < TaltatorBeginDate)
            {
                throw new ArgumentOutOfRangeException(nameof(date), date, "Дата не может быть раньше " + TaltatorBeginDate.ToString("dd.MM.yyyy"));
            }
        }
    }
}
