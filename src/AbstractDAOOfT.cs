/*
 * Provides generic Entity Framework data access for domain objects keyed by a long Id, over a
 * DbSet that is taken lazily from the unit of work given to the constructor. Most reads go through
 * DbSetView, which subclasses may narrow. Lookups "without items", deletes and existence checks
 * use the raw DbSet instead. Paged lists are built by chaining GetAllQueryMain, a dynamic filter,
 * a dynamic sort, then Skip and Take, and summaries are computed over the same query without
 * paging. Add and remove calls only change the context, and DeleteAndCommit is the one method here
 * that saves.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.Entity;
using System.Data.Entity.Infrastructure;
using System.Data.Entity.Validation;
using System.Linq;
using System.Linq.Expressions;
using IS.DaldeNia.Platform.Core.Data;
using IS.DaldeNia.Platform.Core.Data.Infrastructure;
using IS.DaldeNia.Platform.Core.Data.Infrastructure.ParamQuery;
using IS.DaldeNia.Platform.Common;

namespace IS.DaldeNia.Platform.DAL.Common
{
    /// <summary>
    /// T must derive from DomainObject so that every lookup can filter on its Id, and the unit of
    /// work comes from the base AbstractDAO.
    /// </summary>
    public class AbstractDAO<T> : AbstractDAO, IAbstractDAO<T> where T : DomainObject
    {
        private DbSet<T> _dbSet;

        public static List<T> _list;

        public AbstractDAO(UnitOfWorkBase unitOfWork) : base(unitOfWork)
        {
        }

        protected virtual DbSet<T> DbSet
        {
            get
            {
                // Asks the unit of work for the set on first access and reuses that reference for
                // the life of this DAO instance.
                return _dbSet ?? (_dbSet = _unitOfWork.DbSet<T>());
            }
        }

        protected virtual IQueryable<T> DbSetView
        {
            get
            {
                // Returns the whole set by default. An override changes what GetById, both GetAll
                // overloads and the parameterised list methods see, but not GetByIdWithoutItems,
                // Delete or IsExists.
                return DbSet;
            }
        }

        #region Методы получения данных

        /*Методы получения данных из context (по сути подзапросы)*/

        public virtual T GetById(long id)
        {
            try
            {
                // Single throws when no row or several rows match. The catch rethrows this as
                // ApplicationException with the view type and the full inner message, but not as
                // an inner exception.
                return DbSetView.Single(x => x.Id == id);
            }
            catch (Exception ex)
            {
                throw new ApplicationException(string.Format("Ошибка при получении объекта {0}.{1}", DbSetView.GetType(), ExceptionHelper.GetFullMessage(ex)));
            }
        }

        public virtual T GetSingleOrDefault(long id)
        {
            try
            {
                // Yields null when nothing matches but still throws when the id matches more than
                // one row.
                return DbSetView.SingleOrDefault(x => x.Id == id);
            }
            catch (Exception ex)
            {
                throw new ApplicationException(string.Format("Ошибка при получении объекта (SingleOrDefault) {0}.{1}", DbSetView.GetType(), ExceptionHelper.GetFullMessage(ex)));
            }
        }
         
        public virtual T GetLocalById(long id)
        {
            try
            {
                // Searches only the entities the context already tracks, with no database query,
                // and throws if the id is not tracked.
                return DbSet.Local.Single(x => x.Id == id);
            }
            catch (Exception e)
            {
                throw new ApplicationException(string.Format("Ошибка при получении объекта {0} из Local.{1}", DbSetView.GetType(), ExceptionHelper.GetFullMessage(e)));
            }
        }

        public virtual T GetLocalByIdWithAllowIssueInContext(long id)
        {
            try
            {
                // Searches the same tracked entities but returns null when the id is not tracked.
                return DbSet.Local.SingleOrDefault(x => x.Id == id);
            }
            catch (Exception e)
            {
                throw new ApplicationException(string.Format("Ошибка при получении объекта {0} из Local.{1}", DbSetView.GetType(), ExceptionHelper.GetFullMessage(e)));
            }
        }

        public virtual T GetByIdWithoutItems(long id)
        {
            try
            {
                return DbSet.Single(x => x.Id == id);
            }
            catch (Exception ex)
            {
                throw new ApplicationException(string.Format("Ошибка при получении объекта {0} без связей.{1}", DbSetView.GetType(), ExceptionHelper.GetFullMessage(ex)));
            }
        }

        public virtual List<T> GetAll()
        {
            // Materialises the whole view in memory.
            return DbSetView.ToList();
        }

        public List<T> GetAll(string sortBy, string defaultSortBy, IDictionary<string, SearchItem> searchBy, IDictionary<string, string> searchByType)
        {
            // Filters first, then orders the filtered rows.
            return DbSetView
                .WhereDynamic(searchBy, searchByType)
                .OrderDynamic(sortBy, defaultSortBy)
                .ToList();
        }

        public List<DomainObject> GetAll(BaseQueryParam param, out List<KeyDecimalValue> totalSummary)
        {
            // DAOs that implement IChacheDAO get Load called before any query runs.
            if (this is Common.Interface.IChacheDAO)
                (this as Common.Interface.IChacheDAO).Load();

            var all = GetAllQueryWithPagging(param);
            // Totals come from the filtered query without paging, so with start 20 and limit 10
            // the sums still cover every matching row.
            totalSummary = GetSumsByField(GetAllQuery(param), param);

            // Runs a COUNT on the filtered query first. A count of zero returns an empty list and
            // never runs the paged query.
            return GetAllQuery(param).Count() > 0 ? all.ToList<DomainObject>() : new List<DomainObject>();
        }

        protected List<KeyDecimalValue> GetSumsByField(IQueryable<T> data, IS.DaldeNia.Platform.Core.Data.Infrastructure.ParamQuery.BaseQueryParam param)
        {
            var sums = new List<KeyDecimalValue>();
            // Used only when the request names no summaries, giving a single "Count" entry.
            var defaultGlobalSum = new SummaryQueryParam("Count", SummaryType.Count);
            
            if (param.summary != null)
            {
                foreach (var item in param.summary)
                {
                    // Adds one value per requested summary item, in request order, keyed by the
                    // item's name.
                    sums.Add(new KeyDecimalValue(item.Name, data.SumDynamic(item)));
                }
            }
            else
            {
                sums.Add(new KeyDecimalValue(defaultGlobalSum.Name, data.SumDynamic(defaultGlobalSum)));
            }

            return sums;
        }

        protected IQueryable<T> GetAllQueryWithPagging(BaseQueryParam param)
        {
            // At least one sort is required because LINQ to Entities needs an ordered query before
            // Skip and Take.
            if (string.IsNullOrWhiteSpace(param.sort) && string.IsNullOrWhiteSpace(param.sortDefault))
            {
                throw new Exception("Отсутствуют параметры сортировки");
            }

            var queryPaging = GetAllQuery(param);

            // A null start or limit leaves that step out. For example, start 40 with limit 20
            // yields rows 41 to 60 of the sorted result.
            if (param.start != null)
                queryPaging = queryPaging.Skip(param.start.Value);

            if (param.limit != null)
                queryPaging = queryPaging.Take(param.limit.Value);

            return queryPaging;
        }

        protected IQueryable<T> GetAllQuery(BaseQueryParam param)
        {
            // The search and search-type dictionaries are both derived from the same param.
            var query = GetAllQueryMain(param)
                .WhereDynamic(BaseQueryParamDeserialize.GetSearchDictionary(param), BaseQueryParamDeserialize.GetSearchTypeDictionary(param))
                .OrderDynamic(param.sort, param.sortDefault);

            return query;
        }

        protected virtual IQueryable<T> GetAllQueryMain(BaseQueryParam param)
        {
            // Extension point for subclasses that need a base query other than the view.
            return DbSetView;
        }

        #endregion Методы получения данных

        #region Методы CRUD

        public virtual T Create()
        {
            // DbSet.Create builds a new instance, which is then tracked as Added until the unit of
            // work saves.
            var item = DbSet.Create();
            return Add(item);
        }

        public virtual T Add(T entity)
        {
            return DbSet.Add(entity);
        }

        public virtual void Delete(long id)
        {
            // Loads the entity from the raw set, so a missing id surfaces as ApplicationException,
            // then marks it Deleted without saving.
            DbSet.Remove(GetByIdWithoutItems(id));
        }

        public virtual void Delete(T entity)
        {
            // Looks the entity up again by its Id instead of removing the passed instance.
            Delete(entity.Id);
        }

        public virtual void DeleteAndCommit(T entity)
        {
            DeleteAndCommit(entity.Id);
        }

        public virtual void DeleteAndCommit(long id)
        {
            try
            {
                Delete(id);
                // A failure in the lookup or in the save is wrapped with a message that the record
                // is probably referenced elsewhere, keeping the original as the inner exception.
                _unitOfWork.SaveChanges();
            }
            catch (Exception ex)
            {
                throw new ApplicationException("Невозможно удалить запись. Вероятно, запись используется другими таблицами.", ex);
            }
        }

        public void DeleteFromLocal(T entity)
        {
            try
            {
                // Removes the given instance directly with no lookup by id.
                DbSet.Remove(entity);
            }
            catch (Exception e)
            {
                throw new ApplicationException(string.Format("Ошибка при удалении объекта {0}.{1}", entity.GetType(), ExceptionHelper.GetFullMessage(e)));
            }
        }

        #endregion Методы CRUD

        #region Валидация

        public virtual DbEntityValidationResult Validate(T item)
        {
            var result = _unitOfWork.Validate(item);

            return result;
        }

        public IEnumerable<DbEntityValidationResult> Validate()
        {
            var result = _unitOfWork.Validate();
            return result;
        }

        #endregion Валидация

        /// <summary>
        /// Есть ли обьект в контексте
        /// </summary>
        /// <param name="id"></param>
        /// <returns></returns>
        public bool IsLocal(long id)
        {
            // Treats id 0 as an object that has not been saved yet.
            if (id == 0)
                return true;

            return false;
        }

        public virtual bool IsExists(long id)
        {
            // Queries the raw set, ignoring the view, so rows hidden by DbSetView still count, and
            // duplicate ids throw.
            T nt = DbSet.SingleOrDefault(x => x.Id == id);
            return nt != null;
        }

        #region Методы и параметры разбиения страницы

        public static int GetOffset(int page, int limit)
        {
            if (page <= 0)
            {
                throw new ApplicationException(string.Format("Метод GetOffset. Номер страницы должна быть больше нуля. Текущее значение: {0}", page));
            }
            if (limit <= 0)
            {
                throw new ApplicationException(string.Format("Метод GetOffset. Размер страницы должен быть больше нуля. Текущее значение: {0}", limit));
            }
            // Pages are 1-based, so page 3 with limit 20 gives offset 40.
            return limit * (page - 1);
        }

        public static string GetPaging(string s, int page, int limit, string sort)
        {
            var offset = GetOffset(page, limit);

            // The offset is passed on as a zero-based start.
            return GetQueryByPaging(s, offset, limit, sort);
        }

        public virtual string GetPagingWithIndex(string s, int start, int limit, string sort)
        {
            return GetQueryByPaging(s, start, limit, sort);
        }

        public static string GetQueryByPaging(string s, int start, int limit, string sort)
        {
            // Wraps s as a subquery, numbers its rows by sort with Id as a tie-breaker, and keeps
            // numbers start+1 to start+limit inclusive. For example, start 40 and limit 20 gives
            // 41 to 60. The sort text is inserted into the SQL as written.
            return
                string.Format("select * from (select row_number() over(order by " + sort + ", Id) as _pagenumber, t.* from ({0}) t) q where _pagenumber between {1} and {2} order by " + sort,
                s, start + 1, start + limit, sort);
        }

        #endregion Методы и параметры разбиения страницы

        public EntityState GetState(T entity)
        {
            // Returns the context's tracking state. An entity the context does not track reports
            // Detached.
            return _unitOfWork._context.Entry(entity).State;
        }

        public void SetState(T entity, EntityState state)
        {
            // Setting a state on a detached entity attaches it to the context with that state.
            _unitOfWork._context.Entry(entity).State = state;
        }
    }
}
