/*
 * Formats a region code from a byte, string or int as a string of at least two digits. An input of
 * 82 is turned into 91 first, and a null input gives null.
 */
using System;

namespace IS.DaldeNia.Platform.DAL.Common
{
    public static class USMTHelper
    {
        /// <summary>
        /// For example, 5 gives "05", 82 gives "91", and 123 stays "123" because PadLeft never
        /// truncates.
        /// </summary>
        public static string GetRegionCode(Nullable<byte> code)
        {
            if (code == 82)
                code = 91;

            if (!(code.HasValue))
                return null;
            
            return code.ToString().PadLeft(2, '0');
        }

        /// <summary>
        /// The comparison is exact, so " 82" or "082" is not rewritten; "7" gives "07".
        /// </summary>
        public static string GetRegionCode(string code)
        {
            if (code == "82")
                code = "91";

            if (!(code != null))
                return null;

            return code.PadLeft(2, '0');
        }

         public static string GetRegionCode(Nullable<int> code)
         {
             if (code == 82)
                 code = 91;

             if (!(code.HasValue))
                 return null;

             return code.ToString().PadLeft(2, '0');
         }
    }
}
