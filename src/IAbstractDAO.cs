using System;
using System.Collections.Generic;
using System.Data.Entity.Validation;
using System.Data.SqlClient;
using System.Transactions;
using IS.DaldeNia.Platform.Core;
using IS.DaldeNia.Platform.Core.Data;
using IS.DaldeNia.Platform.Core.Data.Infrastructure.ParamQuery;

namespace IS.DaldeNia.Platform.DAL.Common
{
    /// <summary>
    /// Интерфейс общий для IAbstractDao и IAbstractDaoAdoNet
    /// </summary>
    public interface IAbstractDAO
    {
        /// <summary>
        /// Удаление по Id
        /// </summary>
        /// <param name="id"></param>
        void Delete(long id);

        /// <summary>
        /// Удаление по Id и последующий Commit
        /// </summary>
        /// <param name="id"></param>
        void DeleteAndCommit(long id);
    }

    /// <summary>
    /// Base class for data access layer implementations
    /// </summary>
    /// <typeparam name="T"></typeparam>
    public interface IAbstractDAO<T> : IAbstractDAO, IAbstractGetIdDAO<T> where T : DomainObject
    {
        /// <summary>
        /// Получение сущности по Id из контекста
        /// </summary>
        /// <param name="id">Идентификатор записи.</param>
        /// <returns>Сущность.</returns>
        T GetLocalById(long id);

        /// <summary>
        /// Получение сущности по Id из контекста с обязательной инициализацией всех связей и увязкой их со связанными сущностями из контекста.
        /// </summary>
        /// <param name="id">Идентификатор записи.</param>
        /// <returns>Сущность.</returns>
        T GetLocalByIdWithAllowIssueInContext(long id);

        /// <summary>
        /// Получить сущность по Id без объектов входящих в коллекции
        /// </summary>
        /// <param name="id"></param>
        /// <returns></returns>
        /// <remarks>
        /// Коллекции необходимо загружать отдельно, они не имеют значения в отрыве от основной сущности.
        /// </remarks>
        T GetByIdWithoutItems(long id);

        /// <summary>
        /// Получить весь список сущностей
        /// </summary>
        /// <returns></returns>
        List<T> GetAll();

        /// <summary>
        /// Создать новую сущность
        /// </summary>
        /// <returns></returns>
        T Create();

        /// <summary>
        /// Добавить объект в систему
        /// </summary>
        /// <param name="entity">Объект</param>
        T Add(T entity);

        /// <summary>
        /// Удалить объект
        /// </summary>
        /// <param name="entity">Объект</param>
        void Delete(T entity);

        /// <summary>
        /// Удалить объект и сразу провести коммит
        /// </summary>
        /// <param name="entity"></param>
        void DeleteAndCommit(T entity);

        /// <summary>
        /// Удалить объект из локальной коллекции, чтоб не обрабатывался при коммите
        /// </summary>
        /// <param name="entity"></param>
        void DeleteFromLocal(T entity);

        /// <summary>
        /// Проеверка объектов, для которых отслеживаются изменения
        /// </summary>
        IEnumerable<DbEntityValidationResult> Validate();

        /// <summary>
        /// Проверка заданного объекта
        /// </summary>
        /// <param name="item">объект</param>
        /// <returns></returns>
        DbEntityValidationResult Validate(T item);
    }

    /// <summary>
    /// Интерфейс для View с параметрами для выборки данных с пагинацией
    /// </summary>
    public interface IAbstractGetAllDAO
    {
        /// <summary>
        /// Returns one page of rows and, through totalSummary, aggregates over all matching rows;
        /// both are empty when nothing matches.
        /// </summary>
        List<DomainObject> GetAll(BaseQueryParam param, out List<KeyDecimalValue> totalSummary);
    }

    /// <summary>
    /// Интерфейс для получения сущности по Id
    /// </summary>
    /// <typeparam name="T">Тип сущности</typeparam>
    public interface IAbstractGetIdDAO<T> where T : DomainObject
    {
        /// <summary>
        /// Получить сущность по Id
        /// </summary>
        /// <param name="id">Идентификатор записи.</param>
        /// <returns>Сущность.</returns>
        T GetById(long id);
    }

    /// <summary>
    /// Базовый интерфейс для DAOs, предназначенных для работы с регистрами
    /// </summary>
    /// <typeparam name="T"></typeparam>
    public interface IAbstractRegisterDAO<T> : IAbstractDAO<T>
        where T : DomainObject
    {
        /// <summary>
        /// Filters a register by inspectorate and an optional date range.
        /// </summary>
        List<T> Get(Inspectorate inspectorate, System.DateTime? startDate, System.DateTime? endDate);
    }

    /// <summary>
    /// Holds a total row count that may be unset.
    /// </summary>
    public interface ITotalCounter
    {
        int? Count { get; set; }
    }

    /// <summary>
    /// Базовый интерфейс для DAOs, предназначенных для работы WEB формами
    /// </summary>
    /// <typeparam name="T"></typeparam>
    public interface IAbstractWebRegisterDAO<T> : IAbstractRegisterDAO<T>
        where T : DomainObject
    {
        /// <summary>
        /// The three overloads differ only in how the total count is returned and whether selected
        /// ids are marked.
        /// </summary>
        List<T> GetWithPaging(long? Inspectorate_Id, System.DateTime? dateFrom, System.DateTime? dateTo, int start, int limit, string sort, string search, out int count, List<long> selectedItemsId);
        List<T> GetWithPaging(long? Inspectorate_Id, DateTime? dateFrom, DateTime? dateTo, int start, int limit, string sort, string search, out ITotalCounter count);
        List<T> GetWithPaging(long? Inspectorate_Id, DateTime? dateFrom, DateTime? dateTo, int start, int limit, string sort, string search, out int count);
    }
}
