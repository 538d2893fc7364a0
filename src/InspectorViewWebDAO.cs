/*
 * Builds raw SQL against the vwInspector view and runs it through the unit of work. It either
 * returns a paged list with a total count or a plain list by ids. Each paged method composes a
 * filter query, then counts its rows by wrapping it as a derived table. It then passes the same
 * text to the inherited GetPaging with page, limit and sort.
 */
using IS.DaldeNia.Platform.Core.Data;
using System;
using System.Collections.Generic;
using System.Linq;

namespace IS.DaldeNia.Platform.DAL.Common {
	public class InspectorViewWebDAO : InspectorViewDAO {

		public InspectorViewWebDAO(UnitOfWorkBase context) : base(context) { }

		/// <summary>
		/// Both branches add a WHERE, so the inspectorate AND clause always has one to follow. With
		/// inspector_Id set, only that row is kept and the Login exclusion is skipped.
		/// </summary>
		public List<InspectorView> GetAllWithPaging(long? inspector_Id, long? inspectorate_Id, int page, int limit, string sort, string search, out int count) {
			string query = @"SELECT * FROM vwInspector";
			if (!inspector_Id.HasValue) {
				query += @" WHERE Login NOT LIKE '%Автоматический%' ";
			} else {
				query += string.Format(@" WHERE Id = {0} ", inspector_Id);
			}
			if (inspectorate_Id.HasValue) {
				query += string.Format(@" AND Inspectorate_Id = {0} ", inspectorate_Id);
			}
			// search is appended verbatim, so it must start with its own connector, such as " AND
			// ...".
			if (!string.IsNullOrWhiteSpace(search)) {
				query += search;
			}

			// count covers every filtered row, not only the page returned below.
			count = _unitOfWork.ExecuteQuery<int>($@"SELECT COUNT(Id) FROM ({query}) t").First();

			return _unitOfWork.ExecuteQuery<InspectorView>(GetPaging(query, page, limit, sort)).ToList();
		}

		/// <summary>
		/// Same filter shape as GetAllWithPaging, but it always excludes the Login marker and the
		/// given inspector.
		/// </summary>
		protected string GetQueryByInspectorateWithoutCurrent(long inspector_Id, long? inspectorate_Id, string search) {
			string query = string.Format(@"SELECT * FROM vwInspector WHERE Login NOT LIKE '%Автоматический%' AND Id <> {0}", inspector_Id);
			if (inspectorate_Id.HasValue) {
				query += string.Format(@" AND Inspectorate_Id = {0}", inspectorate_Id);
			}
			if (!string.IsNullOrWhiteSpace(search)) {
				query += search;
			}
			return query;
		}

		public List<InspectorView> GetByInspectorateWithoutCurrentWithPaging(long inspector_Id, long? inspectorate_Id, int page, int limit, string sort, string search, out int count) {
			try {
				string query = GetQueryByInspectorateWithoutCurrent(inspector_Id, inspectorate_Id, search);

				count = _unitOfWork.ExecuteQuery<int>($@"SELECT COUNT(Id) FROM ({query}) t").First();

				return _unitOfWork.ExecuteQuery<InspectorView>(GetPaging(query, page, limit, sort)).ToList();
			} catch (Exception e) {
				throw new Exception($@"Ошибка в методе GetByInspectorateWithoutCurrentWithPaging", e);
			}
		}

		protected string GetQueryByListId(List<long> ids) {
			// Ids join as "1, 2, 3". An empty list gives "IN ()", which is not valid SQL, so the
			// query fails and GetByListIds wraps the error.
			string idList = string.Join(", ", ids);
			string query = $@"SELECT * FROM vwInspector WHERE Login NOT LIKE '%Автоматический%' AND Id IN ({idList})";
			return query;
		}

		public List<InspectorView> GetByListIds(List<long> ids) {
			try {
				string query = GetQueryByListId(ids);
				return _unitOfWork.ExecuteQuery<InspectorView>(query).ToList();
			} catch (Exception e) {
				throw new Exception($@"Ошибка в методе InspectorViewWebDAO.GetByListIds", e);
			}
		}
	}
}
