/*
 * Records one report selection by an inspector: the report name, the condition text and the time.
 * The empty constructor leaves every field at its default, and the other sets all four at once.
 */
using System;

namespace IS.DaldeNia.Platform.Core.Data
{
    /// <summary>
    /// A record of a report an inspector selected, with its conditions.
    /// </summary>
    public class LogSelect : DomainObject
    {
        public long Inspector_Id { get; set; }

        public string ReportName { get; set; }

        public string ConditionText { get; set; }

        public DateTime LogTime { get; set; }

        public LogSelect()
        {
        }

        public LogSelect(long inspector_Id, string reportName, string conditionText, DateTime logTime)
        {
            Inspector_Id = inspector_Id;
            ReportName = reportName;
            ConditionText = conditionText;
            LogTime = logTime;
        }
    }
}
