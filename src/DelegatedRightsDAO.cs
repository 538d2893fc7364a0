/*
 * Queries delegation records, in which an owner inspector grants rights to recipient inspectors
 * for a date range. Entity queries use DbSet, or DbSetView, which also loads the related
 * inspectors; the paged list runs raw SQL on vwDelegatedRights, counting matches before it fetches
 * one page.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using IS.DaldeNia.Platform.Core.Data;
using IS.DaldeNia.Platform.DAL.Common;
using System.Data.Entity;
using System.Dynamic;
using Newtonsoft.Json.Linq;

// ReSharper disable once CheckNamespace

namespace IS.DaldeNia.Platform.DAL.Common
{
    public class DelegatedRightsDAO : AbstractDAO<DelegatedRights>
    {
        public DelegatedRightsDAO(UnitOfWorkBase unitOfWork)
            : base(unitOfWork)
        {
        }

        /// <summary>
        /// Eager-loads the three inspector links so callers of the active-delegation queries can
        /// read them without extra queries.
        /// </summary>
        protected override IQueryable<DelegatedRights> DbSetView
        {
            get
            {
                return
                    DbSet.Include(x => x.Inspector)
                    .Include(x => x.InspectorOwner)
                    .Include(x => x.InspectorRecipient);
            }
        }

        /// <summary>
        /// Метод для получения всей информации о делегировании, где в качестве владельца прав выступает инспектор, чей id передается
        /// </summary>
        /// <param name="id"></param>
        /// <returns></returns>
        public List<DelegatedRights> GetForDelegatingInspector(long id)
        {
            // Reads DbSet directly, so related inspectors are not eager-loaded, and it filters on
            // Inspector_Id rather than InspectorOwner_Id.
            return DbSet.Where(x => x.Inspector_Id == id).ToList();
        }

        /// <summary>
        /// Метод для получения записи о делегировании с информацией о получателях по id
        /// </summary>
        /// <param name="id"></param>
        /// <returns></returns>
        public DelegatedRights GetByIdWithRecipients(long id)
        {
            try
            {
                // Single throws when no row or several rows share the id; the failure is rewrapped
                // with the id in its message.
                return DbSet.Where(x => x.Id == id).Include(x => x.InspectorRecipient).Single();
            }
            catch (Exception e)
            {
                throw new Exception($"Ошибка при получении записи делегирования по id = {id}", e);
            }
        }

        protected string GetQueryDelegatesByInspectorOwner(long inspector_Id, string search)
        {
            // The search text is appended verbatim after the owner filter, so it must be empty or
            // a SQL fragment that continues the WHERE clause, such as an AND condition.
            return $"SELECT * FROM vwDelegatedRights WHERE InspectorOwner_Id = {inspector_Id} {search}";
        }

        public List<DelegatedRightsView> GetDelegatesByInspectorOwner(long inspector_Id, int page, int limit, string sort, string search, out ITotalCounter totalCounter)
        {
            try
            {
                string query = GetQueryDelegatesByInspectorOwner(inspector_Id, search);

                // Counts rows by wrapping the built query as a derived table, so the search filter
                // applies to the total as well.
                totalCounter = _unitOfWork.ExecuteQuery<TotalCounterBase>($"SELECT COUNT(*) as COUNT FROM ({query}) v").First();

                List<DelegatedRightsView> result = null;
                // When nothing matches, the page query is skipped and an empty list is returned
                // rather than null.
                if (totalCounter.Count > 0)
                {
                    result = _unitOfWork.ExecuteQuery<DelegatedRightsView>(GetPaging(query, page, limit, sort)).ToList();
                }
                else
                {
                    result = new List<DelegatedRightsView>();
                }

                return result;
            }
            catch (Exception e)
            {

                throw new Exception("Ошибка в методе DelegatedRightsDAO.GetDelegatesByInspectorOwner;", e);
            }
        }

        /// <summary>
        /// Метод для получения записей делегирования для определенного пользователя с полями для отображения на форме входа
        /// </summary>
        /// <param name="inspector_Id"></param>
        /// <returns></returns>
        public List<DelegatedRights> GetDelegatedRightsForInspector(long inspector_Id)
        {
            DateTime datenow;
            try
            {
                // Now is read once so both bounds compare against the same instant; both bounds
                // are inclusive.
                datenow = DateTime.Now;
                return DbSetView.
                    Where(x => x.DateBegin <= datenow
                        && x.DateEnd >= datenow
                        && x.InspectorRecipient.Select(z => z.Id).Contains(inspector_Id))
                    .AsNoTracking()
                    .ToList();
            }
            catch (Exception)
            {
                throw;
            }
        }

        public List<long> GetDelegatedInspectorIdsForInspector(long inspector_Id)
        {
            DateTime datenow;
            try
            {
                datenow = DateTime.Now;
                // Yields one owner id per active delegation, so an owner who delegated to this
                // inspector more than once appears more than once.
                return DbSetView.
                    Where(x => x.DateBegin <= datenow
                        && x.DateEnd >= datenow
                        && x.InspectorRecipient.Select(z => z.Id).Contains(inspector_Id))
                    .AsNoTracking()
                    .Select(x => x.InspectorOwner_Id.Value)
                    .ToList();
            }
            catch (Exception)
            {
                throw;
            }
        }
    }
}
