/*
 * Builds and runs raw SQL over a table named by each subclass, listing its rows with their error
 * text, deletion status and message text, filtered by inspectorate, export date range and an Id
 * substring. Subclasses supply the table name, joins and column lists, GetQuery assembles the base
 * select, and the three public query methods wrap it. When a caller passes selected ids, each
 * method first creates a table with a new name and fills it in batches of 1000 inserts. Its EXISTS
 * tests then either set the checked column or pick the rows to return.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;

using IS.DaldeNia.Platform.Core.Data;
using IS.DaldeNia.Platform.Common;

namespace IS.DaldeNia.Platform.DAL.Common.USMT.Web
{
    /// <summary>
    /// Предок для DAO различных классов Напрмиер: USMTZayavkiSet, USMTReturnListSet, USMTRegistrationListSet ...
    /// </summary>
    /// <typeparam name="T">Класс Напрмиер: USMTZayavkiSet, USMTReturnListSet, USMTRegistrationListSet ...</typeparam>
    public abstract class AbstractUSMTWebDAO<T,TDAO> : IAbstarctUSMTWebDAO<T> 
        where T:DomainObject
        where TDAO:AbstractDAO<T>
    {
        /// <summary>
        /// Every command and query goes through this unit of work, and the tables created with
        /// ExecuteCommand are read by later ExecuteQuery calls on it.
        /// </summary>
        private UnitOfWorkBase _unitOfWork;

        /// <summary>
        /// Сам конструктор
        /// </summary>
        /// <param name="unitOfWork">unitOfWork у полй _unitOfWork записывается значение</param>
        public AbstractUSMTWebDAO(UnitOfWorkBase unitOfWork)
        { _unitOfWork = unitOfWork; }


        /// <summary>
        /// Получить SearchByIsChecked
        /// </summary>
        public string searchByIsChecked
        {
            // With the default field name this yields "CAST(0 as bit) AS MarkedForSending,", a
            // constant false column whose trailing comma lets e.ErrorText follow it in GetQuery.
            get
            {
                return "CAST(0 as bit) AS " + GetCheckedField + ",";
            }
        }

        /// <summary>
        /// Used both for the constant false column and for the computed column built from the
        /// selected ids, so an override renames both.
        /// </summary>
        public virtual string GetCheckedField
        {
            get
            {
                return "MarkedForSending";
            }
        }


        public abstract string GetTableName { get; }

        public abstract string GetCountFields { get; }

        /// <summary>
        /// A get-only auto property with no override returns null.
        /// </summary>
        public virtual string GetTableNameForSelect { get; }

        public abstract string GetJoin{ get; }

        /// <summary>
        /// Inserted verbatim between e.ErrorText and the StatusDeleted column, so it must be a
        /// single column expression with no trailing comma.
        /// </summary>
        public abstract string GetTimespampFiled { get; }

        /// <summary>
        /// A null value here adds nothing to the SQL in GetByIds, because C# string concatenation
        /// treats null as empty.
        /// </summary>
        public virtual string GetJOINForSelect { get; }

        /// <summary>
        /// Used as the column list in GetByIds ahead of ",t.Id", where the subclass table has the
        /// alias t.
        /// </summary>
        public abstract string GetSendFiled { get; }

        /// <summary>
        /// A page of 0 or less counts as page 1. For example, page 3 with limit 20 gives 40, while
        /// page 0 gives 0. A limit of 0 or less throws instead of returning a value.
        /// </summary>
        public static int GetOffset(int page, int limit)
        {
            if (page <= 0)
                page = 1;
            if (limit <= 0)
                throw new ApplicationException(String.Format("Метод GetOffset. Размер страницы должен быть больше нуля. Текущее значение: {0}",limit));
            return limit * (page - 1);
        }


        /// <summary>
        /// Row numbers start at 1, so offset 40 with limit 20 keeps rows 41 to 60. Id is appended
        /// to the ordering so rows with equal sort values still get a stable order.
        /// </summary>
        public static string GetPaging(string s, int page, int limit, string sort)
        {
            var offset = GetOffset(page, limit);
            return
                String.Format(
  @"select * from (select row_number() over(order by " + sort + @", Id) as _pagenumber, t.* from ({0}) t) q where _pagenumber between {1} and {2} order by " + sort, s, offset + 1, offset + limit);
        }

        public string GetQuery(string id, bool isFull, long? inspectorate_Id)
        {
            // Placeholders {0} and {1} take the start and end dates, and a null date leaves that
            // side of the range open through ISNULL. Placeholder {2} takes the Id pattern, and its
            // LIKE test is added only when id is not blank.
            string s =
                    @"Select * from (SELECT c.*," + searchByIsChecked +
                    @" e.ErrorText, " + GetTimespampFiled + ", d.Status AS StatusDeleted, im.ResultText FROM " +
        GetTableName + @" c 
                  LEFT JOIN USMTErrorSet e ON c.Id = e.RecordId 
                  " + GetJoin +
        @"
                  LEFT JOIN USMTDeletedRecordsSet d on d.NumDocRegional = c.Id
                  LEFT JOIN USMTInformationMessageSet im on im.USMTDeletedRecords_Id = d.Id
                  WHERE " + (inspectorate_Id == null ? " " : @"c.Inspectorate_Id=" + inspectorate_Id + @" AND ") +
        @" c.UsmtExportDate BETWEEN ISNULL({0}, c.UsmtExportDate) AND ISNULL({1}, c.UsmtExportDate) " + (!string.IsNullOrWhiteSpace(id) ? "AND CAST(c.Id AS nvarchar) LIKE {2}" : "") + @") r";

            // Reduces the result to the Id column for callers that need only the matching keys.
            if (!isFull)
                s = @"Select y.Id from (" + s + ") y";

            return s;
        }


        /// <summary>
        /// Получить все записи по UsmtExportDate с определенным индексом и количеством с выбранной инспекциией и поиском и отметками
        /// </summary>
        /// <param name="startDate">Может быть null</param>
        /// <param name="endDate">Может быть null</param>
        public List<T> GetAllWithPaging(long? inspectorate_Id, DateTime? startDate, DateTime? endDate, string Id, int start, int limit, string sort, string search, string customSearch, out List<T> count,List<long> selectedItemsId)
        {
            var start_date = DateHelper.StartOfDay(startDate);
            var end_date = DateHelper.EndOfDay(endDate);
            // The Id is wrapped in % signs, so "15" matches any Id whose text contains 15. A blank
            // Id becomes an empty string, and GetQuery then drops the LIKE test.
            string Id_ = !string.IsNullOrWhiteSpace(Id) ? "%" + Id + "%" : "";
            var selectText = GetQuery(Id_, true, inspectorate_Id);

            // The search text is added after WHERE 1=1, so it has to start with its own AND.
            if (!string.IsNullOrWhiteSpace(search))
                selectText += @" WHERE 1=1 " + search;

            // The "N" format gives 32 hex digits with no hyphens, so each call builds a new table
            // name made only of letters and digits.
            var tableNameNumber = Guid.NewGuid().ToString("N");

            if (selectedItemsId.Count > 0)
            {
                StringBuilder sb = new StringBuilder(@"If(OBJECT_ID('temp" + tableNameNumber + @"') Is Not Null) Begin Drop Table temp" + tableNameNumber + @" End; create table temp"+tableNameNumber+@"( Id bigint); CREATE CLUSTERED INDEX [IX_Id] ON [dbo].[temp"+tableNameNumber+"] (\t[Id] ASC) WITH (PAD_INDEX  = OFF, STATISTICS_NORECOMPUTE  = OFF, SORT_IN_TEMPDB = OFF, IGNORE_DUP_KEY = OFF, DROP_EXISTING = OFF, ONLINE = OFF, ALLOW_ROW_LOCKS  = ON, ALLOW_PAGE_LOCKS  = ON, FILLFACTOR = 100) ON [PRIMARY]");
                var k = 0;
                _unitOfWork.ExecuteCommand(sb.ToString());
                sb.Clear();

                // The inserts are sent in batches of 1000. With 2500 ids there are calls after
                // 1000 and 2000, and the loop leaves 500 behind.
                for (int i = 0; i < selectedItemsId.Count; i++)
                {
                    sb.Append(@"insert into temp" + tableNameNumber + @" VALUES(" + selectedItemsId[i].ToString() + @"); ");
                    k++;

                    if(k%1000 == 0)
                    {
                        _unitOfWork.ExecuteCommand(sb.ToString());
                        sb.Clear();
                    }
                }

                // This sends the remainder, 500 in that example. When the count is an exact
                // multiple of 1000 the buffer is already empty and the call is skipped.
                if(k%1000 != 0)
                {
                    _unitOfWork.ExecuteCommand(sb.ToString());
                    sb.Clear();
                }

                // The constant false column is cut out of the inner query by exact text match, and
                // the outer select replaces it with a flag that is true for each Id found in the
                // table. Without the cut, two columns would share that name.
                selectText = "SELECT * FROM("+
                                    "SELECT CAST("+
			                                "CASE "+
			                                "WHEN EXISTS(Select * from temp"+tableNameNumber+@" where Id=t.Id)"+
			                                "THEN 1 "+
			                                "ELSE 0 "+
			                                "END "+
		                                "AS BIT ) AS "+GetCheckedField+" , * "+
		                                "FROM("+selectText.Replace(searchByIsChecked,"")+") t"+
                            ") t ";
                // customSearch is applied only in this branch, after the checked flag exists, so
                // it can filter on that column.
                if (!string.IsNullOrWhiteSpace(customSearch))
                    selectText += @" WHERE 1=1 " + customSearch;
            }

            // The count query runs first, because the data query that follows drops the table.
            count = _unitOfWork.ExecuteQuery<T>(
                        @"SELECT " + GetCountFields + @" FROM (" + selectText + @") t",
                        start_date, end_date, Id_).ToList();

            // The drop is appended to this last query, so the table stays in place for both
            // queries.
            var data = _unitOfWork.ExecuteQuery<T>(
                        AbstractDAO<T>.GetQueryByPaging(selectText, start, limit, sort) + (selectedItemsId.Count > 0 ? @"; Drop Table temp"+tableNameNumber+@";" : ""),
                        start_date, end_date, Id_).ToList();
            
            return data;
        }

        /// <summary>
        /// Returns the Ids of every row that matches the filters, with no paging applied, for
        /// selecting all rows of the current view.
        /// </summary>
        public List<long> GetIdSelectItemForCurrentUSMTView(long? inspectorate_Id, DateTime? startDate, DateTime? endDate, string Id, int start, int limit, string sort, string search, string customSearch, List<long> selectedItemsId)
        {
            var start_date = DateHelper.StartOfDay(startDate);
            var end_date = DateHelper.EndOfDay(endDate);
            string Id_ = !string.IsNullOrWhiteSpace(Id) ? "%" + Id + "%" : "";
            // Passing false makes GetQuery wrap its result as alias y exposing only Id, so search
            // can refer only to Id.
            var selectText = GetQuery(Id_, false, inspectorate_Id);

            // Here no space follows 1 = 1, so the search text must begin with a space.
            if (!string.IsNullOrWhiteSpace(search))
                selectText += @" WHERE 1 = 1" + search;

            var tableNameNumber = Guid.NewGuid().ToString("N");

            if (selectedItemsId.Count > 0)
            {
                StringBuilder sb = new StringBuilder(@"If(OBJECT_ID('temp" + tableNameNumber + @"') Is Not Null) Begin Drop Table temp" + tableNameNumber + @" End; create table temp" + tableNameNumber + @"( Id bigint); CREATE CLUSTERED INDEX [IX_Id] ON [dbo].[temp" + tableNameNumber + "] (\t[Id] ASC) WITH (PAD_INDEX  = OFF, STATISTICS_NORECOMPUTE  = OFF, SORT_IN_TEMPDB = OFF, IGNORE_DUP_KEY = OFF, DROP_EXISTING = OFF, ONLINE = OFF, ALLOW_ROW_LOCKS  = ON, ALLOW_PAGE_LOCKS  = ON, FILLFACTOR = 100) ON [PRIMARY]");
                var k = 0;
                _unitOfWork.ExecuteCommand(sb.ToString());
                sb.Clear();

                for (int i = 0; i < selectedItemsId.Count; i++)
                {
                    sb.Append(@"insert into temp" + tableNameNumber + @" VALUES(" + selectedItemsId[i].ToString() + @"); ");
                    k++;

                    if (k % 1000 == 0)
                    {
                        _unitOfWork.ExecuteCommand(sb.ToString());
                        sb.Clear();
                    }
                }

                if (k % 1000 != 0)
                {
                    _unitOfWork.ExecuteCommand(sb.ToString());
                    sb.Clear();
                }

                // This keeps the same checked-flag wrapper as the paged list, so a customSearch on
                // the flag gives the same rows here. The outer select returns only Id.
                selectText = "SELECT Id FROM(" +
                                    "SELECT CAST(" +
                                            "CASE " +
                                            "WHEN EXISTS(Select * from temp" + tableNameNumber + @" where Id=t.Id)" +
                                            "THEN 1 " +
                                            "ELSE 0 " +
                                            "END " +
                                        "AS BIT ) AS " + GetCheckedField + " , * " +
                                        "FROM(" + selectText.Replace(searchByIsChecked, "") + ") t" +
                            ") t ";

                if (!string.IsNullOrWhiteSpace(customSearch))
                    selectText += @" WHERE 1=1 " + customSearch;
            }

            // The table is dropped in the same batch, after the select that reads it.
            var data = _unitOfWork.ExecuteQuery<long>(
                        selectText + (selectedItemsId.Count > 0 ? @"; Drop Table temp" + tableNameNumber + @";" : ""),
                        start_date, end_date, Id_).ToList();

            return data;
        }

        /// <summary>
        /// Loads the columns a subclass marks for sending, for exactly the given Ids.
        /// </summary>
        public List<T> GetByIds(List<long> selectedItemsId)
        {
            var tableNameNumber = Guid.NewGuid().ToString("N");
            var sql = string.Empty;

            // An empty list leaves sql empty, so the method returns an empty list and never
            // contacts the database.
            if (selectedItemsId.Count > 0)
            {
                StringBuilder sb = new StringBuilder(@"If(OBJECT_ID('temp" + tableNameNumber + @"') Is Not Null) Begin Drop Table temp" + tableNameNumber + @" End; create table temp" + tableNameNumber + @"( Id bigint); CREATE CLUSTERED INDEX [IX_Id] ON [dbo].[temp" + tableNameNumber + "] (\t[Id] ASC) WITH (PAD_INDEX  = OFF, STATISTICS_NORECOMPUTE  = OFF, SORT_IN_TEMPDB = OFF, IGNORE_DUP_KEY = OFF, DROP_EXISTING = OFF, ONLINE = OFF, ALLOW_ROW_LOCKS  = ON, ALLOW_PAGE_LOCKS  = ON, FILLFACTOR = 100) ON [PRIMARY]");
                var k = 0;
                _unitOfWork.ExecuteCommand(sb.ToString());
                sb.Clear();

                for (int i = 0; i < selectedItemsId.Count; i++)
                {
                    sb.Append(@"insert into temp" + tableNameNumber + @" VALUES(" + selectedItemsId[i].ToString() + @"); ");
                    k++;

                    if (k % 1000 == 0)
                    {
                        _unitOfWork.ExecuteCommand(sb.ToString());
                        sb.Clear();
                    }
                }

                if (k % 1000 != 0)
                {
                    _unitOfWork.ExecuteCommand(sb.ToString());
                    sb.Clear();
                }

                // The EXISTS test returns each row of the table once, even if an Id appears more
                // than once in the list.
                sql = "Select " + GetSendFiled + ",t.Id FROM " + GetTableName + " t " + GetJOINForSelect + " WHERE EXISTS(Select * from temp" + tableNameNumber + " where Id = t.Id)";
            }

            if (string.IsNullOrEmpty(sql))
                return new List<T>();

            return _unitOfWork.ExecuteQuery<T>(sql).ToList();
        }
    }
}
