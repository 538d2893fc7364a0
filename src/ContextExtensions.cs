/*
 * Finds the database table behind an entity type by reading it out of the SQL that Entity
 * Framework generates for that type's set.
 */
using System.Data.Entity;
using System.Text.RegularExpressions;

namespace IS.DaldeNia.Platform.DAL.Common
{
    public static class ContextExtensions
    {
        public static string GetTableName<T>(this DbContext context) where T : class
        {
            var sql = context.Set<T>().ToString();
            var regex = new Regex(@"FROM (?<table>.*) AS");
            var oldtableName = regex.Match(sql).Groups["table"].Value.Trim();
            // For [dbo].[OperationSet] the table after the first INNER JOIN is taken instead; if
            // nothing matches, an empty string comes back.
            if (oldtableName == "[dbo].[OperationSet]")
            {
                var regex1 = new Regex(@"INNER JOIN (?<table>.*) AS");
                oldtableName = regex1.Match(sql).Groups["table"].Value.Trim();
            }
            return oldtableName;
        }
    }
}
