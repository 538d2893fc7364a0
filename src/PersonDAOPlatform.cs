using System;
using System.Collections.Generic;
using System.Linq;
using System.Diagnostics;
using System.Data.Entity;
using IS.DaldeNia.Platform.Core.Data;
using IS.DaldeNia.Platform.Core.Data.Consts;
using IS.DaldeNia.Platform.DAL.Common.Interface;

namespace IS.DaldeNia.Platform.DAL.Common
{
    /// <summary>
    /// Класс DAO для лица
    /// </summary>
    public class PersonDAOPlatform : AbstractDAO<Person>, IPersonDAOPlatform
    {
        /// <summary>
        /// Конструктор
        /// </summary>
        /// <param name="context">Контекст</param>
        public PersonDAOPlatform(UnitOfWorkBase context)
            : base(context)
        {
        }

        /// <summary>
        /// Ассоциации
        /// </summary>
        protected override IQueryable<Person> DbSetView
        {
            // Every view query through DbSetView loads Inspectorate and Region eagerly, so callers
            // can read them without lazy loading.
            get { return DbSet.Include(x => x.Inspectorate).Include(x => x.Region); }
        }

        /// <summary>
        /// Получить
        /// </summary>
        /// <param name="id">id</param>
        /// <returns></returns>
        public bool HasNoGostax(long id)
        {
            // First throws when no person has this id; no null is returned for a missing person.
            return DbSet.Where(x => x.Id == id).First().HasNoGostax;
        }

        /// <summary>
        /// Получить номер по идентификатору
        /// </summary>
        /// <param name="id">id</param>
        /// <returns>Номер</returns>
        public long GetNumber(long id)
        {
            // Single throws when the id is absent, and .Value throws when the stored Number is
            // null.
            return DbSet.Where(x => x.Id == id).Select(x => x.Number).Single().Value;
        }

        /// <summary>
        /// Следующий номер лица для текущего рабочего места
        /// </summary>
        /// <returns>Номер лица</returns>
        public long GetPersonNumber()
        {
            // Numbers for one workplace form the half-open range [number of workplace, sequence 1;
            // number of workplace + 1, sequence 1), so the next workplace's first number bounds
            // the search.
            long fromNumber = DomainObject.GetNumber(Current.RegionCode, Current.InspectorateCode, Current.WorkplaceCode, 1);
            long toNumber = DomainObject.GetNumber(Current.RegionCode
                                                     , Current.InspectorateCode
                                                     , Current.WorkplaceCode + 1
                                                     , 1);
            // Max over an empty set yields null here because Number is nullable, which is the
            // signal that no person is numbered in this workplace yet.
            long? max = _unitOfWork.DbSet<Person>()
                                    .Where(p => p.Number >= fromNumber && p.Number < toNumber)
                                    .Select(p => p.Number)
                                    .Max();

            // The first person in a workplace gets sequence 1; otherwise the number is one past
            // the highest used, with no check that it stays below toNumber.
            if (!max.HasValue)
                return DomainObject.GetNumber(Current.RegionCode, Current.InspectorateCode, Current.WorkplaceCode, 1);
            return max.Value + 1;
        }

        /// <summary>
        /// Следующий номер лица для заданного рабочего места
        /// </summary>
        /// <returns>Номер лица</returns>
        public long GetPersonNumber(byte regionCode, int inspcetorateCode, int workPlaceCode)
        {
            // Same range rule as the parameterless overload, but for an explicit region,
            // inspectorate and workplace instead of the current one.
            long fromNumber = DomainObject.GetNumber(regionCode, inspcetorateCode, workPlaceCode, 1);
            long toNumber = DomainObject.GetNumber(regionCode
                                                     , inspcetorateCode
                                                     , workPlaceCode + 1
                                                     , 1);
            long? max = _unitOfWork.DbSet<Person>()
                                    .Where(p => p.Number >= fromNumber && p.Number < toNumber)
                                    .Select(p => p.Number)
                                    .Max();

            if (!max.HasValue)
                return DomainObject.GetNumber(regionCode, inspcetorateCode, workPlaceCode, 1);
            return max.Value + 1;
        }

        /// <summary>
        /// Сохранить нового физ лица, рассчитать номер и присвоить дату последнего изменения.
        /// </summary>
        /// <param name="person"></param>
        public void SaveWithNumber(Person person)
        {
            // The number is read and the save committed inside one Serializable transaction;
            // Serializable locks the range read by Max, so two concurrent saves cannot both
            // commit the same number.
            using (var scope = new System.Transactions.TransactionScope(
                        System.Transactions.TransactionScopeOption.Required,
                        new System.Transactions.TransactionOptions() { IsolationLevel = System.Transactions.IsolationLevel.Serializable }
                        ))
            {
                // The number is set only here, after the transaction opens, so it reflects the
                // rows visible at save time rather than when the person was created.
                person.Number = GetPersonNumber();
                person.LastDateEdit = DateTime.Now;
                // A zero number means the range computation failed; the assertion fires before
                // anything is written.
                Trace.Assert(person.Number != 0, "Номер лица равен 0. Вероятно номер лица не был не установлен.");
                _unitOfWork.SaveChanges();
                scope.Complete();
            }
        }

        /// <summary>
        /// Список групп ФЛ.
        /// </summary>
        /// <returns>Список групп ФЛ.</returns>
        public List<PersonGroup> GetPersonGroupList()
        {
            List<PersonGroup> personGroups = new List<PersonGroup>();
            // The Any group has Id 0 and is the parent of the physical (1) and legal (2) groups;
            // the list is built fresh on each call and not read from the database.
            personGroups.Add(new PersonGroup(PersonGroupType.Any, "Все лица") { Id = 0 });
            personGroups.Add(new PersonGroup(PersonGroupType.Physical, PersonGroupType.Any, "Физические лица") { Id = 1 });
            personGroups.Add(new PersonGroup(PersonGroupType.Legal, PersonGroupType.Any, "Юридические лица") { Id = 2 });
            return personGroups;
        }

        /// <summary>
        /// Удалить с обязательной проверкой
        /// </summary>
        /// <param name="person"></param>
        public override void DeleteAndCommit(Person person)
        {
            // Deletion is refused while any operation or payment document references the person;
            // operations are checked first, so that message wins when both exist.
            if ( _unitOfWork.DbSet<Core.Data.Operation>().Any(x => x.Person_Id == person.Id) ) 
                throw new System.ApplicationException("По лицу имеются операции. Удаление запрещено.");

            if ( _unitOfWork.DbSet<PaymentDocument>().Any(x => x.Person_Id == person.Id) )
                throw new System.ApplicationException("По лицу имеются платежные документы. Удаление запрещено.");

            base.DeleteAndCommit(person);
        }

        /// <summary>
        /// Проверка, что нет другого лица с тем же номером и версией.
        /// </summary>
        /// <param name="personNumber">Номер текущего лица</param>
        /// <param name="version">Версия лица</param>
        /// <param name="personId">Id текущего лица</param>
        /// <returns>True - если другого лица с таким номером и версией нет</returns>
        public bool ChechPersonNumberAndVersion(long personNumber, int version, long personId)
        {
            // SingleOrDefault throws if two other persons already share this number and version,
            // rather than returning false.
            return DbSet.SingleOrDefault(x => x.Version == version && x.Number == personNumber && x.Id != personId) == null;
        }

        /// <summary>
        /// Существует ли более новая версия для лица
        /// </summary>
        /// <param name="number">Номер лица</param>
        /// <param name="version">Версия лица</param>
        /// <returns>Признак существует ли версия лица</returns>
        public bool IsExistVersion(long number, int version)
        {
            // True only when a row with the same number has a strictly greater version; for number
            // 5, version 2, a row with version 3 gives true, one with version 2 does not.
            return _unitOfWork
                    .ExecuteQuery<bool>("SELECT  CAST  (CASE "+
                                        "\tWHEN EXISTS(SELECT Id FROM PersonSet where Number={0} AND Version>{1}) "+
                                        "\tTHEN 1 "+
                                        "\tELSE 0 END AS bit) AS Result "
                                        , number, version)
                    .SingleOrDefault();
        }

        /// <summary>
        /// Получить фактический адрес
        /// </summary>
        public string GetFactualAddres(long id)
        {
            // Returns null both when no person has this id and when the address is empty in
            // storage.
            return DbSet
                            .Where(e => e.Id == id)
                            .Select(e => e.FactualAdres)
                            .FirstOrDefault();
        }

        /// <summary>
        /// Получить максимальный номер
        /// </summary>
        /// <returns></returns>
        public long? GetMaxNumber()
        {
            // Null when the table has no numbered persons; the maximum covers all regions and
            // workplaces.
            return DbSet.Max(e => e.Number);
        }
    }
}
