using System;

namespace IS.DaldeNia.Platform.Core.Data
{
    /// <summary>
    /// A row of the view vwLogSelect.
    /// </summary>
    public class LogSelectView
    {
        public DateTime LogTime { get; set; }
    }
}
