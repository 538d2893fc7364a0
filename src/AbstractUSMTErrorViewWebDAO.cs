/*
 * Builds SQL over the vwUSMTError view from a set of filter flags, for a paged listing. One method
 * returns only the matching Id values, the second returns one page of rows plus a total count, and
 * the third loads rows for an explicit Id list. The first two build the same WHERE clause from the
 * same flags, so a change to one filter must be copied to the other, or the Id list and the page
 * will disagree. The inspectorate and record-number values fill the {0} and {1} placeholders as
 * call arguments, while status codes, the caller's search fragment and the selected Ids are
 * spliced into the SQL text.
 */
using IS.DaldeNia.Platform.Core.Data;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Transactions;
using System.Windows.Forms;

namespace IS.DaldeNia.Platform.DAL.Common
{
    /// <summary>
    /// Adds listing queries to USMTErrorViewDAO, running them on the inherited _unitOfWork and
    /// paging with GetPagingWithIndex.
    /// </summary>
    public abstract class AbstractUSMTErrorViewWebDAO : USMTErrorViewDAO
    {
        public AbstractUSMTErrorViewWebDAO(UnitOfWorkBase context):base(context)
        {
        }

        /// <summary>
        /// Получение Id документов по фильтру
        /// </summary>
        public List<long> GetIdSelectItemForCurrentErrorUSMT(long? inspectorate_id, bool corrected, bool resolved, bool markedForSending, bool withMshSearch, bool MarkedForResetSearch, bool DeleteSearchUnload, string RecordId, int start, int limit, string sort, string search,List<long> selectedItemsId)
        {
            // Wraps the record number in % wildcards for a substring LIKE match, so "123" becomes
            // "%123%". When it is empty the LIKE clause is left out, but the empty string is still
            // passed as the second argument.
            string Id = (!string.IsNullOrWhiteSpace(RecordId)) ? "%" + RecordId + "%" : "";
            string orQuerry = null;
            // Each set flag adds the integer value of its enum member, and the codes are later
            // matched together with IN(...).
            List<string> listStatus = new List<string>();
            if (corrected)
            {
                listStatus.Add(((int)StatusUSMT.Deleted).ToString());
            }
            if (resolved)
            {
                listStatus.Add(((int)StatusUSMT.Resolved).ToString());
            }
            if (markedForSending)
            {
                listStatus.Add(((int)StatusUSMT.MarkedForSending).ToString());
            }
            if (withMshSearch)
            {
                listStatus.Add(((int)StatusUSMT.WithMsh).ToString());
            }
            // The reset and unload flags build extra branches that do not depend on status; when
            // both are set they are joined with OR.
            if(MarkedForResetSearch)
            {
                orQuerry = "(Status IS NULL AND ConfirmStatus IS NULL) ";
            }
            if(DeleteSearchUnload)
            {
                if(String.IsNullOrEmpty(orQuerry))
                {
                    orQuerry = "(Operation_Id IS NULL AND ConfirmStatus IS NOT NULL) ";
                }
                else
                {
                    orQuerry += "OR (Operation_Id IS NULL AND ConfirmStatus IS NOT NULL) ";
                }
            }
            String statusStr = listStatus.Count > 0 ? String.Join(",", listStatus) : null;
            // With statuses the clause is AND (Status IN (...) AND Operation_Id IS NOT NULL OR
            // <extra branches>). Because AND binds tighter than OR, the extra branches are not
            // limited by status or Operation_Id. With no statuses only AND (<extra branches>) is
            // added, and with neither no status filter is applied. ISNULL({0}, Inspectorate_Id)
            // makes a null inspectorate match every row whose Inspectorate_Id is not null.
            string html = @"SELECT Id FROM vwUSMTError WHERE Inspectorate_Id = ISNULL({0}, Inspectorate_Id) "
                   + ((statusStr != null) ? " AND (Status IN (" + statusStr + ") AND Operation_Id IS NOT NULL " + ((orQuerry != null) ? "OR " + orQuerry : "") + ")" : orQuerry != null ? "AND (" + orQuerry + ")" : "")
                   + (!string.IsNullOrWhiteSpace(Id) ? " AND CAST(RecordId AS nvarchar) LIKE {1}" : "");
            // The fragment is appended as is, so it must start with its own AND.
            if (!string.IsNullOrWhiteSpace(search))
            {
                html += search;
            }
            // selectedItemsId must not be null. The wrapper adds an IsChecked column but does not
            // filter, and the outer SELECT keeps only Id.
            if (selectedItemsId.Count > 0)
            {
                string IsCheckedSTR =String.Join(",", selectedItemsId);
                html = $"SELECT Id FROM(SELECT CAST(CASE WHEN Id IN ({IsCheckedSTR})THEN 1 ELSE 0 END AS BIT ) AS IsChecked , * FROM({html}) t) t ";
            }
            // Returns every matching Id, without paging.
            return _unitOfWork.ExecuteQuery<long>(html, inspectorate_id, Id).ToList();
        }
        /// <summary>
        /// Uses the same filter as GetIdSelectItemForCurrentErrorUSMT but selects whole rows; count
        /// is the number of matches before paging.
        /// </summary>
        public List<USMTErrorView> GetWithFilterWithPaging(long? inspectorate_id, bool corrected, bool resolved, bool markedForSending, bool withMshSearch, bool MarkedForResetSearch,bool DeleteSearchUnload, string RecordId, int start, int limit, string sort, string search, out int count, List<long> selectedItemsId)
        {
            string Id = (!string.IsNullOrWhiteSpace(RecordId)) ? "%" + RecordId + "%" : "";
            string orQuerry = null;
            List<string> listStatus = new List<string>();
            if (corrected)
            {
                listStatus.Add(((int)StatusUSMT.Deleted).ToString());
            }
            if (resolved)
            {
                listStatus.Add(((int)StatusUSMT.Resolved).ToString());
            }
            if (markedForSending)
            {
                listStatus.Add(((int)StatusUSMT.MarkedForSending).ToString());
            }
            if (withMshSearch)
            {
                listStatus.Add(((int)StatusUSMT.WithMsh).ToString());
            }
            if (MarkedForResetSearch)
            {
                orQuerry = "(Status IS NULL AND ConfirmStatus IS NULL) ";
            }
            if (DeleteSearchUnload)
            {
                if (String.IsNullOrEmpty(orQuerry))
                {
                    orQuerry = "(Operation_Id IS NULL AND ConfirmStatus IS NOT NULL) ";
                }
                else
                {
                    orQuerry += "OR (Operation_Id IS NULL AND ConfirmStatus IS NOT NULL) ";
                }
            }
            string statusStr = listStatus.Count > 0 ? string.Join(",", listStatus) : null;
            string query = @"SELECT * FROM vwUSMTError WHERE Inspectorate_Id = ISNULL({0}, Inspectorate_Id) "
                   + ((statusStr != null) ? " AND (Status IN (" + statusStr + ") AND Operation_Id IS NOT NULL " + ((orQuerry != null) ? "OR " + orQuerry : "") + ")" : orQuerry != null ? "AND (" + orQuerry + ")" : "")
                   + (!string.IsNullOrWhiteSpace(Id) ? " AND CAST(RecordId AS nvarchar) LIKE {1}" : "");
            if (!string.IsNullOrWhiteSpace(search))
            {
                query += search;
            }
            if (selectedItemsId.Count > 0)
            {
                string IsCheckedSTR = String.Join(",", selectedItemsId);
                // IsChecked is 1 for rows whose Id is in the selection and 0 for all others.
                query = $"SELECT * FROM(SELECT CAST(CASE WHEN Id IN ({IsCheckedSTR})THEN 1 ELSE 0 END AS BIT ) AS IsChecked , * FROM({query}) t) t ";
            }
            // The count wraps the full filtered query, so it covers every match. The second call
            // asks GetPagingWithIndex for limit rows starting at start, ordered by sort. Both
            // calls receive the same two arguments.
            count = _unitOfWork.ExecuteQuery<int>("SELECT COUNT(*) FROM (" + query + ") t", inspectorate_id, Id).First();
            return _unitOfWork.ExecuteQuery<USMTErrorView>(GetPagingWithIndex(query, start, limit, sort), inspectorate_id, Id).ToList();
        }

        public List<USMTErrorView> GetByIds(List<long> selectedItemsId)
        {
            string query = "";
            // An empty selection returns an empty list without querying the database.
            if (selectedItemsId.Count > 0)
            {
                string IdSTR = String.Join(",", selectedItemsId);
                query = $"SELECT * FROM vwUSMTError WHERE Id IN ({IdSTR})";
            }
            else
            {
                return new List<USMTErrorView>();
            }
            return _unitOfWork.ExecuteQuery<USMTErrorView>(query).ToList();
        }
    }
}
