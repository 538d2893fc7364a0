/*
 * Checks the dynamic filter, sort and total helpers against a fixed list of three RegisterRow
 * rows, through both IQueryable and IEnumerable, and checks the T-SQL condition and sort text that
 * BuildSearchConditionString builds from the same JSON filters. Filters come either as a
 * SearchItem dictionary plus a column-to-comparison map, or as JSON text in a BaseQueryParam.
 * Sorts are "Column", or "Column:true" for descending, with a default used when the client's sort
 * can't be used. Each expected result is worked out from Rows, so changing a row's values affects
 * several tests at once.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using IS.DaldeNia.Platform.Common.Attributes;
using IS.DaldeNia.Platform.Core.Data;
using IS.DaldeNia.Platform.Core.Data.Infrastructure.ParamQuery;
using IS.DaldeNia.Platform.DAL.Common;
using IS.DaldeNia.Platform.DAL.Common.Infrastructure;
using Xunit;

namespace IS.DaldeNia.Platform.DAL.Common.Tests
{
    /// <summary>
    /// One property of each kind the filters handle: text, integer, decimal, nullable date,
    /// boolean, an attributed date that is never null, and a linked row reached by a dotted path.
    /// </summary>
    public class RegisterRow : DomainObject
    {
        public string Name { get; set; }
        public int Count { get; set; }
        public decimal Amount { get; set; }
        public DateTime? Date { get; set; }
        public bool Flag { get; set; }
        [DateTimeColumnFilter]
        public DateTime Created { get; set; }
        public RegisterRow Parent { get; set; }
    }

    public class SearchSortSumTests
    {
        /// <summary>
        /// Rows 2 and 3 leave Created at DateTime's default and have no year-2019 value, and only
        /// row 3 has a Parent, so date and dotted-path filters can pick out a single row.
        /// </summary>
        static readonly List<RegisterRow> Rows = new List<RegisterRow>
        {
            new RegisterRow { Id = 1, Name = "Трактор МТЗ", Count = 3, Amount = 10.5m, Date = new DateTime(2020, 1, 2), Flag = true, Created = new DateTime(2019, 3, 4) },
            new RegisterRow { Id = 2, Name = "трактор К-700", Count = 7, Amount = 20m, Date = new DateTime(2021, 5, 6), Flag = false },
            new RegisterRow { Id = 3, Name = "Экскаватор", Count = 5, Amount = 1m, Date = null, Flag = true, Parent = new RegisterRow { Count = 3 } },
        };

        /// <summary>
        /// Takes alternating key and value; an odd count throws IndexOutOfRangeException at
        /// keyValues[i + 1], and a repeated key keeps its last value.
        /// </summary>
        static Dictionary<string, SearchItem> Search(params string[] keyValues)
        {
            var d = new Dictionary<string, SearchItem>();
            for (int i = 0; i < keyValues.Length; i += 2)
                d[keyValues[i]] = new SearchItem { Value = keyValues[i + 1] };
            return d;
        }

        [Fact]
        public void QueryableFiltersSortsAndSums()
        {
            // Name has no entry and is matched as a case-insensitive substring, so "ТРАКТОР" keeps
            // rows 1 and 2; "over" means greater than, so Count > 2 keeps rows 1 (3) and 2 (7).
            var types = new Dictionary<string, string> { { "Count", "over" } };
            var query = Rows.AsQueryable()
                .WhereDynamic(Search("Name", "ТРАКТОР", "Count", "2"), types)
                .OrderDynamic("Count:true", "Id");

            // Sorting by Count descending puts row 2 (Count 7) before row 1 (Count 3).
            Assert.Equal(new long[] { 2, 1 }, query.Select(x => x.Id).ToArray());
            // The totals are over the filtered rows only: Amount 20 + 10.5 = 30.5, Count 7 + 3 =
            // 10, and a row count of 2.
            Assert.Equal(30.5m, query.SumDynamic(new SummaryQueryParam("Amount", SummaryType.Complex)));
            Assert.Equal(10m, query.SumDynamic(new SummaryQueryParam("Count", SummaryType.SUM)));
            Assert.Equal(2m, query.SumDynamic(new SummaryQueryParam("Count", SummaryType.Count)));
            // A simple total of any column other than "Count" is not counted.
            Assert.Equal(0m, query.SumDynamic(new SummaryQueryParam("Amount", SummaryType.Simple)));
        }

        [Fact]
        public void QueryableFilterMatchingNothingGivesNoRowsAndZeroTotals()
        {
            var query = Rows.AsQueryable()
                .WhereDynamic(Search("Count", "100"), new Dictionary<string, string> { { "Count", "equals" } });

            Assert.Empty(query.ToList());
            Assert.Equal(0m, query.SumDynamic(new SummaryQueryParam("Amount", SummaryType.Complex)));
            Assert.Equal(0m, query.SumDynamic(new SummaryQueryParam("Count", SummaryType.Count)));
        }

        [Fact]
        public void QueryableSortFallsBackToDefaultWhenClientSortIsUndefined()
        {
            // "undefined" can't be used, so the default Amount ascending applies: 1 (id 3), 10.5
            // (id 1), 20 (id 2).
            var ids = Rows.AsQueryable().OrderDynamic("undefined:true", "Amount").Select(x => x.Id).ToArray();
            Assert.Equal(new long[] { 3, 1, 2 }, ids);

            // With no default either, the rows stay in their order.
            Assert.Equal(new long[] { 1, 2, 3 }, Rows.AsQueryable().OrderDynamic("undefined", null).Select(x => x.Id).ToArray());
            Assert.Equal(new long[] { 1, 2, 3 }, Rows.OrderDynamic("undefined", null).Select(x => x.Id).ToArray());
        }

        [Fact]
        public void RequestParametersSearchAndSortAList()
        {
            var param = new BaseQueryParam
            {
                search = "{\"Name\":{\"Value\":\"тРакТор\"},\"Flag\":{\"Value\":\"true\"}}",
                searchType = "{}",
                sort = "Amount:true"
            };
            // Both filters must hold: rows 1 and 2 match the name, but only row 1 has Flag true.
            Assert.Equal(new long[] { 1 }, Rows.GetSearchAndSort(param, "Id").Select(x => x.Id).ToArray());

            param = new BaseQueryParam { search = "{\"Count\":{\"Value\":\"5\"}}", searchType = "{\"Count\":\"lessOrEquals\"}" };
            // Count <= 5 keeps row 1 (3) and row 3 (5) and drops row 2 (7).
            Assert.Equal(new long[] { 1, 3 }, Rows.GetSearchAndSort(param, "Id").Select(x => x.Id).ToArray());

            // No filters: every row, in the default order.
            Assert.Equal(new long[] { 2, 3, 1 }, Rows.GetSearchAndSort(new BaseQueryParam(), "Count:true").Select(x => x.Id).ToArray());
        }

        [Fact]
        public void FiltersOnADateColumnAndOnALinkedRowsColumn()
        {
            // A date column that is never null, as the sign-in list's CreateAt.
            var param = new BaseQueryParam { search = "{\"Created\":{\"Value\":\"2019\"}}", searchType = "{}" };
            // Only row 1's Created falls in 2019; the other rows hold the default date.
            Assert.Equal(new long[] { 1 }, Rows.GetSearchAndSort(param, "Id").Select(x => x.Id).ToArray());

            // EQUALS and OVER on a dotted path behave alike.
            foreach (var type in new[] { "equals", "lessOrEquals" })
            {
                var search = Search("Parent.Count", "3");
                var types = new Dictionary<string, string> { { "Parent.Count", type } };
                // Rows 1 and 2 have no Parent, so the dotted path must skip them rather than
                // throw, in both the queryable and enumerable forms; with row 3's Parent.Count
                // equal to 3, both comparisons keep only row 3.
                Assert.Equal(new long[] { 3 }, Rows.AsQueryable().WhereDynamic(search, types).Select(x => x.Id).ToArray());
                Assert.Equal(new long[] { 3 }, Rows.WhereDynamic(search, types).Select(x => x.Id).ToArray());
            }
        }

        [Fact]
        public void SqlSearchConditionForEachKindOfFilter()
        {
            var builder = new BuildSearchConditionString<RegisterRow>();
            // Covers each case: a quote in text, a compared number, a boolean, a dd.MM.yyyy date,
            // an empty test, a key that is no RegisterRow property, and a value marked as a date.
            var search = "{\"Name\":{\"Value\":\"O'Neil\"},\"Count\":{\"Value\":\"5\"},\"Flag\":{\"Value\":\"true\"}," +
                         "\"Date\":{\"Value\":\"02.01.2020\"},\"Amount\":{\"Value\":\"\"},\"Unknown\":{\"Value\":\"x\"}," +
                         "\"Created\":{\"Value\":\"02.01.2020\",\"type\":\"date\"}}";
            var types = "{\"Count\":\"over\",\"Date\":\"equals\",\"Amount\":\"empty\",\"Created\":\"over\"}";

            // Conditions follow the order of the search keys. The quote is doubled, text is
            // wrapped in a LIKE on varchar(MAX), true becomes 1, and dates become yyyyMMdd
            // (02.01.2020 gives '20200102'). "empty" becomes an ISNULL test, Unknown is dropped,
            // and the "date" type casts the column to date.
            Assert.Equal(
                " AND CAST(Name as varchar(MAX)) like '%O''Neil%'" +
                " AND Count > '5'" +
                " AND Flag = 1" +
                " AND Date = '20200102'" +
                " AND ISNULL(Amount,'') = ''" +
                " AND CAST(Created as date) > '20200102'",
                builder.GetSearchString(search, types));
        }

        [Fact]
        public void SqlSearchConditionIgnoresUnreadableFilters()
        {
            var builder = new BuildSearchConditionString<RegisterRow>();
            // Search JSON that can't be read, or is null, gives no condition at all.
            Assert.Equal("", builder.GetSearchString("not json", null));
            Assert.Equal("", builder.GetSearchString(null, null));
            // Filter types that can't be read throw a plain Exception; Assert.Throws needs that
            // exact type.
            Assert.Throws<Exception>(() => builder.GetSearchString("{\"Name\":{\"Value\":\"a\"}}", "not json"));
        }

        [Fact]
        public void SqlSortOnlyOnKnownColumns()
        {
            var builder = new BuildSearchConditionString<RegisterRow>();
            // ":true" gives DESC and a bare column gives ASC. A name that is no RegisterRow
            // property falls back to "Id", and an unusable sort returns the given default as it
            // stands.
            Assert.Equal("Name DESC", builder.GetSortString("Name:true"));
            Assert.Equal("Count ASC", builder.GetSortString("Count"));
            Assert.Equal("Id", builder.GetSortString("DROP TABLE:true"));
            Assert.Equal("Amount", builder.GetSortString("undefined", "Amount"));
        }
    }
}
