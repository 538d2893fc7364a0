using System;
using System.Collections.Generic;
using System.Linq;
using IS.DaldeNia.Platform.Core.Data;

namespace IS.DaldeNia.Platform.DAL.Common
{
  /// <summary>
  /// Класс для хранения параметров сессии
  /// </summary>
  public class SessionData
    {
        private List<long> _delegatedInspectors;

        /// <summary>
        /// Версия базы данных - перевод в 10-тичную систему
        /// </summary>
        public const int RequiredDbVersion = 1620;

        /// <summary>
        /// Параметры сессии по умолчанию
        /// </summary>
        public SessionData()
        {
        }

        /// <summary>
        /// Параметры сессии по заданному должностному лицу
        /// </summary>
        /// <param name="inspector">Должностное лицо</param>
        public SessionData(Inspector inspector)
        {
            // The order below matters: Inspectorate must be loaded before the codes are read, and
            // SetDelegatedInspectors reads Inspector_Id, so Inspector must be set first.
            Inspector = inspector;
            if (Inspector.Inspectorate_Id != null)
            {
                using (UnitOfWorkPlatform context = new UnitOfWorkPlatform())
                {
                    // The cast is safe only inside this null check; an inspector without an
                    // inspectorate leaves Inspectorate null, and InspectorateCode and RegionCode
                    // keep their default of zero.
                    Inspectorate = new InspectorateDAO(context).GetById((long)Inspector.Inspectorate_Id);
                }
            }
            if (Inspectorate != null)
            {
                if (Inspectorate.Code != null) { InspectorateCode = (int)Inspectorate.Code; }
                if (Inspectorate.RegionCode != null) { RegionCode = (byte)Inspectorate.RegionCode; }
            }
            UserRights = AdministrationDAO.GetUserRights(Inspector.Login);
            SetDelegatedInspectors();
            // A code of zero marks the main inspectorate (see IsMain), which gets the region-level
            // rights added and other rights removed; any other code gets the borough-level
            // removals instead.
            if (InspectorateCode == 0)
            {
                foreach (var addRight in AdministrationDAO.AddRightsForRegion)
                {
                    // A right is added only when no entry with the same table name and rights
                    // value exists, so repeated entries are not duplicated.
                    if (UserRights.FirstOrDefault(x => x.TableName == addRight.TableName && x.Rights == addRight.Rights) == null)
                    {
                        UserRights.Add(addRight);
                    }
                }
                foreach (var removeRight in AdministrationDAO.DeleteRightsForRegion)
                {
                    // Only the first matching entry is removed; if the list holds two equal
                    // entries, one stays.
                    var existing = UserRights.FirstOrDefault(x => x.TableName == removeRight.TableName && x.Rights == removeRight.Rights);
                    if (existing != null)
                    {
                        UserRights.Remove(existing);
                    }
                }
            }
            else
            {
                foreach (var removeRight in AdministrationDAO.DeleteRightsForBorough)
                {
                    var existing = UserRights.FirstOrDefault(x => x.TableName == removeRight.TableName && x.Rights == removeRight.Rights);
                    if (existing != null)
                    {
                        UserRights.Remove(existing);
                    }
                }
            }

            // Each of these two calls opens its own context and reads the version row separately,
            // and each wraps any failure in ApplicationException, so a failure here stops
            // construction.
            SetDbInspectorateCode();
            SetDbRegionCode();
        }


        /// <summary>
        /// Должностное лицо
        /// </summary>
        public Inspector Inspector { get; set; }
        /// <summary>
        ///  идентификатор должностного лица
        /// </summary>
        public long Inspector_Id
        {
            // Throws NullReferenceException when the default constructor was used and Inspector
            // was never set.
            get { return Inspector.Id; }

        }
        /// <summary>
        /// идентификатор инспекции
        /// </summary>
        public long Inspectorate_Id
        {
            // Throws NullReferenceException when the inspector has no inspectorate, because
            // Inspectorate is then left null.
            get { return Inspectorate.Id; }

        }
        /// <summary>
        /// Инспекция
        /// </summary>
        public Inspectorate Inspectorate { get; set; }

        /// <summary>
        /// Установить переданные пользователю полномочия
        /// </summary>
        public void SetDelegatedInspectors()
        {
            using (UnitOfWorkPlatform context = new UnitOfWorkPlatform())
            {
                // Replaces the list rather than merging, so calling this again refreshes the
                // delegated powers from the database.
                _delegatedInspectors = new DelegatedRightsDAO(context).GetDelegatedInspectorIdsForInspector(Inspector_Id);
            }

        }

        /// <summary>
        /// Полномочия, переданные текущему пользователю
        /// </summary>
        public List<long> DelegatedInspectors
        {
            get { return _delegatedInspectors; }
        }

        /// <summary>
        /// Код инспекции
        /// </summary>
        public int InspectorateCode { get; set; }
        /// <summary>
        /// Код сегмента ИОШ
        /// </summary>
        public byte RegionCode { get; set; }
        /// <summary>
        /// Пользовательские полномочия
        /// </summary>
        public List<UserRights> UserRights { get; set; }

        /// <summary>
        /// Код инспекции из БД
        /// </summary>
        public int? DbInspectorateCode { get; set; }
        /// <summary>
        /// Получить код инспекции  из БД
        /// </summary>
        public void SetDbInspectorateCode()
        {

            try
            {
                using (UnitOfWorkPlatform context = new UnitOfWorkPlatform())
                {
                    DbVersion dbVersion = new DbVersionDAO(context).Get();

                    // With no version row the code is set to null instead of keeping an earlier
                    // value.
                    if (dbVersion == null)
                    {
                        DbInspectorateCode = null;
                    }
                    else
                    {
                        DbInspectorateCode = dbVersion.InspectorateCode;
                    }
                }
            }
            catch (Exception e)
            {
                throw new ApplicationException("Ошибка при получении кода инспекции базы данных.", e);
            }
        }

        /// <summary>
        /// Код сегмента ИОШ из БД
        /// </summary>
        public int? DbRegionCode { get; set; }
        /// <summary>
        /// Получить код сегмента ИОШ из БД
        /// </summary>
        public void SetDbRegionCode()
        {

            try
            {
                using (UnitOfWorkPlatform context = new UnitOfWorkPlatform())
                {
                    DbVersion dbVersion = new DbVersionDAO(context).Get();

                    if (dbVersion == null)
                    {
                        DbRegionCode = null;
                    }
                    else
                    {
                        DbRegionCode = dbVersion.RegionCode;
                    }
                }
            }
            catch (Exception e)
            {
                throw new ApplicationException("Ошибка при получении кода региона базы данных.", e);
            }
        }
        /// <summary>
        /// Список потоков для формирования отчётов
        /// </summary>
        public Dictionary<long, System.Threading.Thread> ListTasksForReport { get; set; }
        /// <summary>
        /// Список потоков для загрузки файлов
        /// </summary>
        public Dictionary<Guid, Upload> ListTasksForUploading { get; set; }

        /// <summary>
        /// Список попыток выгрузки в ФССП для текущей сессии
        /// </summary>
        public Dictionary<Guid, Upload> ListFsspUploads { get; set; }

        /// <summary>
        /// Флаг админстратора
        /// </summary>
        public bool IsSupport { get; set; }


        /// <summary>
        /// Текущий филиал
        /// </summary>
        public Region Region { get; set; }

        /// <summary>
        /// Логин
        /// </summary>
        public string Login { get; set; }
        /// <summary>
        /// Версия БД
        /// </summary>
        public int? DbVersion
        {
            // Not cached: every read opens a new context and queries the database.
            get
            {
                try
                {
                    using (UnitOfWorkPlatform context = new UnitOfWorkPlatform())
                    {
                        DbVersion dbVersion = new DbVersionDAO(context).Get();

                        if (dbVersion == null)
                        {
                            return null;
                        }
                        return dbVersion.Version;
                    }
                }
                catch (Exception e)
                {
                    throw new ApplicationException("Ошибка при получении версии базы данных.", e);
                }
            }

        }

        /// <summary>
        /// Код рабочего места из БД
        /// </summary>
        public int? DbWorkplaceCode { get; set; }

        /// <summary>
        /// Получить код рабочего места из БД
        /// </summary>
        public void SetDbWorkplaceCode()
        {

            try
            {
                using (UnitOfWorkPlatform context = new UnitOfWorkPlatform())
                {
                    DbVersion dbVersion = new DbVersionDAO(context).Get();

                    if (dbVersion == null)
                    {
                        DbWorkplaceCode = null;
                    }
                    else
                    {
                        DbWorkplaceCode = dbVersion.WorkplaceCode;
                    }
                }
            }
            catch (Exception e)
            {
                // The message mentions the inspectorate code although this method reads the
                // workplace code.
                throw new ApplicationException("Ошибка при получении кода инспекции базы данных.", e);
            }
        }

        /// <summary>
        /// Код рабочего места
        /// </summary>
        public int WorkplaceCode { get; set; }

        /// <summary>
        /// Номер места подключения
        /// </summary>
        public int NetNumber { get; set; }

        /// <summary>
        /// Год
        /// </summary>
        public int Year { get; set; }

      /// <summary>
      /// Флаг главной инспекции.
      /// </summary>
      public bool IsMain
      {
        // Derived from InspectorateCode, so it is also true when the inspector has no inspectorate
        // and the code stayed zero.
        get { return InspectorateCode == 0; }
      }
    }
}
