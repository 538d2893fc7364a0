/*
 * Reads and writes per-region settings stored as RegionOption rows keyed by option type id, and
 * falls back to per-type default strings when a row is missing. Get is the hub: listed option ids,
 * and all ids on a main instance, are queried from the database each time and created through Add
 * when absent. Other ids come from a cached list filled by Load. Every typed getter and setter
 * goes through Get and stores the value as the ValueData string, wrapping any failure in an
 * ApplicationException that keeps the original as the inner exception. Only the string overload of
 * SetOption calls SaveChanges itself.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using IS.DaldeNia.Platform.Core.Data;
using System.Data.Entity;

using IS.DaldeNia.Platform.DAL.Common.Interface;

namespace IS.DaldeNia.Platform.DAL.Common
{
    /// <summary>
    /// DAO for RegionOption rows, with typed access to their string ValueData.
    /// </summary>
    public class PlatformRegionOptionDAO : AbstractDAO<RegionOption>
                , IRegionOptionDAO
    {
        /// <summary>
        /// Default ValueData per option type id. It is used by Get and GetAllForOptionForm when no
        /// stored row exists; ids without a key fall back to "0" in Get.
        /// </summary>
        private Dictionary<long, string> DefaultOptionValue;

        /// <summary>
        /// Конструктор
        /// </summary>
        /// <param name="context"></param>
        public PlatformRegionOptionDAO(UnitOfWorkBase context)
            : base(context)
        {
            // Built once per DAO instance, so the date defaults keep the day on which the instance
            // was created.
            this.DefaultOptionValue = GetDefaultValue();
        }

        /// <summary>
        /// Значения по умолчанию
        /// </summary>
        /// <returns></returns>
        protected virtual Dictionary<long, string> GetDefaultValue()
        {
            // Date defaults are formatted with the current culture, so GetDateTimeOption can read
            // them back with DateTime.TryParse under the same culture.
            return new Dictionary<long, string>() { 
                        {68, string.Empty},//ууид фонда
                        { 102, DateTime.Today.ToString()},
                        { 100, "0"},
                        { 101, "0"},
                        
                        {104, "Неизвестно"},
                        {103, "Неизвестно"},

                        {166, "0"},
                        {167, DateTime.Today.ToString()},
                        {165, "0"},
            };
        }

        /// <summary>
        /// Загрузить
        /// </summary>
        public void Load()
        {
            // Replaces the cache in one query, with OptionType eagerly loaded so that the cached
            // branch of Get needs no extra lookups for rows that have a type.
            _list = DbSet.Include(x => x.OptionType).ToList();
        }

        /// <summary>
        /// Класс опций
        /// </summary>
        /// <param name="optionType_Id"></param>
        /// <returns></returns>
        public virtual RegionOption Get(long optionType_Id)
        {
            // Three paths: listed ids always hit the database; on a main instance, or on an online
            // client for the four ids named below, any id hits the database; everything else is
            // read from the cached list.
            RegionOption regionOption = null;

            // These ids skip the cache, so values changed in the database since Load are seen on
            // every call.
            if (optionType_Id == 27          //27  DB_VERSION            
            || optionType_Id == 102          //102  DB_BACKUP_FREQUENCY         
            || optionType_Id == 100          //100  DB_BACKUP_SHEDULE_LAST_DATE 
            || optionType_Id == 101          //101  DB_BACKUP_SHEDULE_WEEK  
            || optionType_Id == 167          //167  DB_BACKUP_NEXT_DATETIME     
            || optionType_Id == 165          //165  DB_BACKUP_SHEDULE_START_HOUR
            || optionType_Id == 166          //166  DB_BACKUP_SHEDULE_START_MIN 
            || optionType_Id == 81           //81  AUTO_CLOSE_DATE_FROM             
            || optionType_Id == 87           //87  AUTO_CLOSE_DISABLED          
            || optionType_Id == 86           //86  AUTO_CLOSE_ENABLED           
            || optionType_Id == 99           //99  AUTO_CLOSE_LAST_CREATED_DATE 
            || optionType_Id == 85           //85  AUTO_INDEX_UPDATE_ENABLED    
            || optionType_Id == 88           //88  AUTO_INDEX_UPDATE_LAST_D
            || optionType_Id == 184          //184  TAKE_FIRST_PNO_IF_N_LOW_500 
            || optionType_Id == 185          //185  USE_ABS_RETENTION_VALUE_ONLY
            || optionType_Id == 186          //186  DECREASE_SIGN_ON_PENSIONER_DIE 
            || optionType_Id == 68           //68  FUND_IDENTIFIER
            )
            {
                // SingleOrDefault throws if two rows share an option type id, and that failure
                // reaches callers wrapped by the typed getters.
                regionOption = DbSet.Include(x => x.OptionType).SingleOrDefault(x => x.OptionType_Id == optionType_Id);

                if (regionOption == null)
                {
                    // Local holds rows already added to the context but not yet saved. Checking it
                    // means a second Get before SaveChanges returns the same pending row instead
                    // of adding a duplicate.
                    regionOption = DbSet.Local.SingleOrDefault(x => x.OptionType_Id == optionType_Id);
                    if (regionOption == null)
                    {
                        // The new row is passed to Add, so a value later set on it is written by
                        // the next SaveChanges. For example, a missing id 100 starts as "0", and
                        // an id with no dictionary key also starts as "0".
                        regionOption = Add(new RegionOption()
                        {
                            OptionType_Id = optionType_Id,
                            ValueData = DefaultOptionValue.ContainsKey(optionType_Id)
                                        ? DefaultOptionValue[optionType_Id]
                                        : "0",
                            OptionType = new OptionTypeDAO(_unitOfWork).GetById(optionType_Id)
                        });
                    }
                }

                // For these ids, a type without a declared data type is treated as boolean, which
                // matches GetOptionBoolean reading "1" as true.
                if (regionOption.OptionType.DataType == null)
                    regionOption.OptionType.DataType = "bool";

                return regionOption;
            }
            else if (Current.IsMain
                    || (Current.IsOnlineClient 
                            && (   optionType_Id == 104        //104 CODE IN OKPO
                                || optionType_Id == 103        //103 ORGANIZATION_SHORT_NAME
                                || optionType_Id == 221        //221 - Website регионального отделения
                                || optionType_Id == 223        //223 - URL for get MeteringDevices
                                )
                       )
                    )
            {
                // Same lookup and creation as the first branch, except that DataType is left
                // untouched.
                regionOption = DbSet.Include(x => x.OptionType).SingleOrDefault(x => x.OptionType_Id == optionType_Id);

                if (regionOption == null)
                {
                    regionOption = DbSet.Local.SingleOrDefault(x => x.OptionType_Id == optionType_Id);
                    if (regionOption == null)
                    {
                        regionOption = Add(new RegionOption()
                        {
                            OptionType_Id = optionType_Id,
                            ValueData = DefaultOptionValue.ContainsKey(optionType_Id)
                                        ? DefaultOptionValue[optionType_Id]
                                        : "0",
                            OptionType = new OptionTypeDAO(_unitOfWork).GetById(optionType_Id)
                        });
                    }
                }
                // Returns the tracked or newly added row, so setters on this path change a row
                // that SaveChanges will persist.
                return regionOption;
            }

            // The cache is filled lazily. If the table is empty, Count stays 0 and Load runs again
            // on every call to this path.
            if (_list == null || _list.Count == 0)
                Load();

            // The cached list is not refreshed after this, so rows added or changed later through
            // another context are not seen here.
            regionOption = _list.SingleOrDefault(x => x.OptionType_Id == optionType_Id);
            // Rows cached without a type get it filled in from OptionTypeDAO, so later code can
            // read OptionType.
            if (regionOption != null && regionOption.OptionType == null)
                regionOption.OptionType = new OptionTypeDAO(_unitOfWork).GetById(optionType_Id);



            // Unlike the two branches above, this new object is not passed to Add.
            if (regionOption == null)
            {
                // Takes the dictionary default when there is one, otherwise "0". For example, id
                // 104 gives "Неизвестно".
                regionOption = new RegionOption()
                {
                    OptionType_Id = optionType_Id,
                    ValueData = DefaultOptionValue.ContainsKey(optionType_Id) 
                                ? DefaultOptionValue[optionType_Id] 
                                : "0",
                    OptionType = new OptionTypeDAO(_unitOfWork).GetById(optionType_Id)
                };
            }
            return regionOption;
        }

        /// <summary>
        /// Есть ли опция
        /// </summary>
        /// <param name="optionType_Id"></param>
        /// <returns></returns>
        public override bool IsExists(long optionType_Id)
        {
            // Queries the database directly and ignores both the cache and Local. SingleOrDefault
            // throws if more than one row has this type id.
            return DbSet.SingleOrDefault(x => x.OptionType_Id == optionType_Id) != null;
        }

        /// <summary>
        /// Получить региональные опции для формы
        /// </summary>
        /// <returns></returns>
        public List<RegionOption> GetAllForOptionForm()
        {
            // Only option types flagged as regional produce entries, so the result holds one
            // element per such type, in query order.
            List<OptionType> optionTypes = _unitOfWork.DbSet<OptionType>().Where(x => x.IsRegion == true).ToList();
            List<RegionOption> existRegionOptions = DbSet.Include(x => x.OptionType).ToList();

            List<RegionOption> regionOptionFull = new List<RegionOption>();

            foreach (OptionType optionType in optionTypes)
            {
                // FirstOrDefault picks the first stored row if several share a type.
                RegionOption regionOption = existRegionOptions.FirstOrDefault(x => x.OptionType_Id == optionType.Id);
                if (regionOption != null)
                {
                    regionOptionFull.Add(regionOption);
                }
                else
                {
                    // Rows made by Create are returned for the form, and this method saves
                    // nothing.
                    regionOption = Create();
                    regionOption.OptionType = optionType;
                    regionOption.OptionType_Id = optionType.Id;
                    // ValueData is set only when the dictionary has a key; otherwise it keeps
                    // whatever Create gives it, not the "0" used by Get.
                    if (DefaultOptionValue.ContainsKey(optionType.Id))
                        regionOption.ValueData = DefaultOptionValue[optionType.Id];
                    regionOptionFull.Add(regionOption);
                }
            }

            return regionOptionFull;
        }

        /// <summary>
        /// Получить значение опции как string
        /// </summary>
        /// <param name="optionType_Id"></param>
        /// <returns></returns>
        public string GetOptionString(long optionType_Id)
        {
            try
            {
                // Returns the raw string. This can be null or empty, for example the empty default
                // of id 68.
                return Get(optionType_Id).ValueData;
            }
            catch (Exception ex)
            {
                throw new System.ApplicationException("Ошибка при получении string!", ex);
            }
        }

        /// <summary>
        /// Получить значение опции как int
        /// </summary>
        /// <param name="optionType_Id">Тип опции</param>
        /// <returns></returns>
        public int GetIntOption(long optionType_Id)
        {
            try
            {
                // int.Parse throws on an empty or non-numeric value, and that is rethrown as
                // ApplicationException. The default "0" gives 0.
                return int.Parse(Get(optionType_Id).ValueData);
            }
            catch (Exception ex)
            {
                throw new System.ApplicationException("Ошибка при преобразовании опции к int!", ex);
            }
        }

        /// <summary>
        /// Получить значение опции как int?
        /// </summary>
        /// <param name="optionType_Id">Тип опции</param>
        /// <returns>Значение</returns>
        public int? GetOptionTypeInt(long optionType_Id)
        {
            try
            {
                int value;
                // A value that does not parse gives null instead of an error. For example, ""
                // gives null and "12" gives 12.
                if (int.TryParse(Get(optionType_Id).ValueData, out value))
                    return value;
                return null;
            }
            catch (Exception ex)
            {
                throw new System.ApplicationException("Ошибка при преобразовании опции к int!", ex);
            }
        }

        /// <summary>
        /// Получить значение опции как decimal
        /// </summary>
        /// <param name="optionType_Id">Тип опции</param>
        /// <returns></returns>
        public decimal GetDecimalOption(long optionType_Id)
        {
            try
            {
                // Parsing follows the current culture's decimal separator, which matches the
                // format written by SetOption(decimal?).
                return decimal.Parse(Get(optionType_Id).ValueData);
            }
            catch (Exception ex)
            {
                throw new System.ApplicationException("Ошибка при преобразовании опции к decimal!", ex);
            }
        }

        /// <summary>
        /// Получить значение опции как DateTime?
        /// </summary>
        /// <param name="optionType_Id">Тип опции</param>
        /// <returns></returns>
        public DateTime? GetDateTimeOption(long optionType_Id)
        {
            try
            {
                DateTime value;
                // Null, empty or unparseable text gives null. Exceptions can still come from Get
                // itself.
                if (DateTime.TryParse(Get(optionType_Id).ValueData, out value))
                    return value;
                return null;
            }
            catch (Exception ex)
            {
                throw new System.ApplicationException("Ошибка при преобразовании опции к DateTime!", ex);
            }
        }

        /// <summary>
        /// Получить часы, из опции, которая хранится в виде часы:минуты
        /// </summary>
        /// <param name="optionType_Id">Тип опции</param>
        /// <returns>Часы</returns>
        public int GetTimeOptionHour(long optionType_Id)
        {
            try
            {
                // Expects "h:m". Any value without exactly one colon gives 0, for example the
                // default "0".
                string[] parts= Get(optionType_Id).ValueData.Split(':');
                if (parts.Length == 2)
                    return int.Parse(parts[0]);
                return 0;
            }
            catch (Exception ex)
            {
                throw new System.ApplicationException("Ошибка при преобразовании опции к DateTime!", ex);
            }
        }
        
        /// <summary>
        /// Получить минуты, из опции, которая хранится в виде часы:минуты
        /// </summary>
        /// <param name="optionType_Id">Тип опции</param>
        /// <returns>Минуты</returns>
        public int GetTimeOptionMinute(long optionType_Id)
        {
            try
            {
                string[] parts= Get(optionType_Id).ValueData.Split(':');
                // For "7:" written by SetTimeOption with a null minute, the split gives ["7", ""]
                // and int.Parse("") throws, so the call fails wrapped. The hour from that same
                // string still reads as 7.
                if (parts.Length == 2)
                    return int.Parse(parts[1]);
                return 0;
            }
            catch (Exception ex)
            {
                throw new System.ApplicationException("Ошибка при преобразовании опции к DateTime!", ex);
            }
        }

        /// <summary>
        /// Получить значение опции как bool
        /// </summary>
        /// <param name="optionType_Id">Тип опции</param>
        /// <returns></returns>
        public bool GetOptionBoolean(long optionType_Id)
        {
            try
            {
                // The text is trimmed before comparing, so " 1 " is true. "true" or "0" is false.
                string option = Get(optionType_Id).ValueData;
                if (string.IsNullOrEmpty(option))
                    return false;
                return option.Trim() == "1";
            }
            catch (Exception ex)
            {
                throw new System.ApplicationException("Ошибка при преобразовании опции к bool!", ex);
            }
        }

        /// <summary>
        /// Сохранить опцию 
        /// </summary>
        /// <param name="optionType_Id"></param>
        /// <param name="value"></param>
        public void SetOption(long optionType_Id, string value)
        {
            try
            {
                // Get may return an object not added to the context (the cached path), and then
                // this change is not stored by SaveChanges.
                Get(optionType_Id).ValueData = value;
                // This is the only setter that saves. The other SetOption and SetTimeOption
                // overloads only change ValueData and leave the save to the caller.
                _unitOfWork.SaveChanges();
            }
            catch (Exception ex)
            {
                throw new System.ApplicationException(string.Format("Ошибка при сохранении опции Id = {0}", optionType_Id), ex);
            }
        }

        /// <summary>
        /// Сохранить опцию 
        /// </summary>
        /// <param name="optionType_Id"></param>
        /// <param name="value">Значение</param>
        public void SetOption(long optionType_Id, DateTime? value)
        {
            try
            {
                // A null DateTime? formats to an empty string, not null. A date is written in the
                // current culture, which GetDateTimeOption parses back.
                Get(optionType_Id).ValueData = value.ToString();
            }
            catch (Exception ex)
            {
                throw new System.ApplicationException(string.Format("Ошибка при сохранении опции Id = {0}", optionType_Id), ex);
            }
        }

        /// <summary>
        /// Сохранить опцию 
        /// </summary>
        /// <param name="optionType_Id"></param>
        /// <param name="value">Значение</param>
        public void SetOption(long optionType_Id, int? value)
        {
            try
            {
                // Unlike the DateTime? overload, null is stored as a real null, which GetIntOption
                // rejects and GetOptionTypeInt reads as null.
                Get(optionType_Id).ValueData = (value == null)
                                                ? null
                                                : value.ToString();
            }
            catch (Exception ex)
            {
                throw new System.ApplicationException(string.Format("Ошибка при сохранении опции Id = {0}", optionType_Id), ex);
            }
        }

        /// <summary>
        /// Сохранить опцию часы-минуты 
        /// </summary>
        /// <param name="optionType_Id"></param>
        /// <param name="hour"></param>
        /// <param name="minute"></param>
        public void SetTimeOption(long optionType_Id, int? hour, int? minute)
        {
            try
            {
                // Null parts format as empty text. For example, hour 7 and minute 5 give "7:5",
                // and hour null with minute 30 gives ":30", whose hour part fails to parse on
                // read.
                Get(optionType_Id).ValueData = string.Format("{0}:{1}", hour, minute);
            }
            catch (Exception ex)
            {
                throw new System.ApplicationException(string.Format("Ошибка при сохранении опции Id = {0}", optionType_Id), ex);
            }
        }

        /// <summary>
        /// Сохранить опцию 
        /// </summary>
        /// <param name="optionType_Id"></param>
        /// <param name="value">Значение</param>
        public void SetOption(long optionType_Id, decimal? value)
        {
            try
            {
                // Uses the current culture for the separator, so the value must be read back under
                // the same culture.
                Get(optionType_Id).ValueData = (value == null)
                                                ? null
                                                : value.ToString();
            }
            catch (Exception ex)
            {
                throw new System.ApplicationException(string.Format("Ошибка при сохранении опции Id = {0}", optionType_Id), ex);
            }
        }

        /// <summary>
        /// Сохранить опцию 
        /// </summary>
        /// <param name="optionType_Id"></param>
        /// <param name="value">Значение</param>
        public void SetOption(long optionType_Id, bool value)
        {
            try
            {
                // Writes the "1"/"0" form that GetOptionBoolean expects.
                Get(optionType_Id).ValueData = value ? "1" : "0";
            }
            catch (Exception ex)
            {
                throw new System.ApplicationException(string.Format("Ошибка при сохранении опции Id = {0}", optionType_Id), ex);
            }
        }
    }
}
