using System;

namespace IS.DaldeNia.Platform.DAL.Common
{
    public static class StringExtension
    {
        /// <summary>
        /// Функция необходимо для установки текущей культуры при парсинге дат.
        /// Возможны случаи когда на сервере регионального управления формат вышлют системную локаль
        /// отличную от системной локали всего приложения.
        /// </summary>
        public static bool TryParseToDateTime(this string input, out DateTime dateTime)
        {
            bool result = false;

            // Both cultures are saved and then restored in finally, so the thread's cultures are
            // unchanged even if an exception escapes.
            var ci = (System.Globalization.CultureInfo)System.Globalization.CultureInfo.CurrentCulture.Clone();
            var uiCi = System.Threading.Thread.CurrentThread.CurrentUICulture;
            try
            {
                var cultureRu = System.Globalization.CultureInfo.GetCultureInfo("ru-RU");
                System.Threading.Thread.CurrentThread.CurrentCulture = cultureRu;
                System.Threading.Thread.CurrentThread.CurrentUICulture = cultureRu;
                // Parses with ru-RU rules whatever the thread culture is, so day.month.year
                // strings are read day first. On failure it returns false and dateTime is
                // DateTime.MinValue.
                result = DateTime.TryParse(input, out dateTime);
            }
            finally
            {
                System.Threading.Thread.CurrentThread.CurrentCulture = ci;
                System.Threading.Thread.CurrentThread.CurrentUICulture = uiCi;
            }

            return result;
        }
    }
}
