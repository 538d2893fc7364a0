/*
 * Wraps one MainContextPlatform per instance and gives derived units of work a shared surface for
 * building connection strings, checking for and creating databases, validating and saving
 * entities, and running raw SQL. Constructors end in GetMainContext, which turns a SQL Server
 * connection string into an Entity Framework one, then set the command timeout. SaveChanges guards
 * each save with separate UnitOfWorkPlatform instances that check identity generators and a
 * platform option, and turns Entity Framework errors into ApplicationException messages. Dispose
 * detaches everything and releases the context.
 */
namespace IS.DaldeNia.Platform.DAL.Common
{
    using System;
    using System.Linq;
    using System.Collections.Generic;
    using System.Data.Entity;
    using System.Data.Entity.Infrastructure;
    using System.Data.Entity.Validation;
    using System.Data.SqlClient;
    using IS.DaldeNia.Platform.Core.Data;

    public abstract class UnitOfWorkBase : IDisposable
    {
        /// <summary>
        /// Holds the SQL Server connection string last handed to GetMainContext, not the Entity
        /// Framework string built from it.
        /// </summary>
        protected string _connectionString;
        /// <summary>
        /// Public so DAO classes can use the context directly; it becomes null after Dispose, so
        /// any later call that uses the context throws.
        /// </summary>
        public MainContextPlatform _context;

        protected virtual MainContextPlatform GetMainContext(string connectionString)
        {
            _connectionString = connectionString;
            var entityConnection = new System.Data.Entity.Core.EntityClient.EntityConnectionStringBuilder
            {
                Provider = "System.Data.SqlClient",
                ProviderConnectionString = connectionString,
                Metadata = "res://*/MainModel.csdl|res://*/MainModel.ssdl|res://*/MainModel.msl"
            };
            return new MainContextPlatform(entityConnection.ToString());
        }

        /// <summary>
        /// Builds a SQL Server login string (no Windows authentication) with a 30-second connect
        /// timeout; Enlist=false keeps connections out of any ambient System.Transactions
        /// transaction.
        /// </summary>
        public static string BuildConnectionString(SqlConnectionParameters connectionParams)
        {
            var connectionStringBuilder = new SqlConnectionStringBuilder
                {
                    DataSource = connectionParams.ServerName,
                    InitialCatalog = connectionParams.DatabaseName,
                    IntegratedSecurity = false,
                    UserID = connectionParams.DbAdminLogin,
                    Password = connectionParams.DbAdminPassword,
                    ConnectTimeout = DefaultConnectionTimeout,
                    Enlist = false
                };
            return connectionStringBuilder.ToString();
        }

        public static string BuildAdminConnectionString()
        {
            return BuildConnectionString(Current.DbAdminLogin, Current.DbAdminPassword);
        }

        public static string BuildConnectionString(string login, string password)
        {
            return BuildConnectionString(new SqlConnectionParameters
                {
                    ServerName = Current.ServerName,
                    DatabaseName = Current.DatabaseName,
                    DbAdminLogin = login,
                    DbAdminPassword = password
                });
        }

        /// <summary>
        /// Targets master, which exists on every SQL Server instance, so the existence check and
        /// CREATE DATABASE can run before the target database exists.
        /// </summary>
        public static string BuildMasterConnectionString(SqlConnectionParameters connectionParams)
        {
            var connectParams = connectionParams.Clone();
            connectParams.DatabaseName = "master";
            return BuildConnectionString(connectParams);
        }

        /// <summary>
        /// Command timeout in seconds (ten minutes); the credential constructors use it by default
        /// and ExecuteQuery reapplies it before each raw query.
        /// </summary>
        protected const int DefaultCommandTimeout = 600;
        protected const int DefaultConnectionTimeout = 30;

        /// <summary>
        /// DB_ID returns NULL for an unknown database; the reader gives DBNull, whose text is
        /// empty, so TryParse fails and false comes back, while a found database gives an id such
        /// as 5 and true.
        /// </summary>
        public static bool IsDbExists(string dbName, string connectionString)
        {
            using (var connection = new SqlConnection(connectionString))
            {
                connection.Open();
                var command = new SqlCommand("select DB_ID(@dbName) as value", connection)
                {
                    CommandTimeout = 0
                };
                command.Parameters.AddWithValue("@dbName", (object)dbName ?? string.Empty);
                var reader = command.ExecuteReader();
                reader.Read();
                var result = reader.GetValue(0);
                reader.Close();
                connection.Close();
                int dbId;
                return int.TryParse(result.ToString(), out dbId);
            }
        }

        public static bool IsDbExists(SqlConnectionParameters connectionParams)
        {
            // Asks the master database of the same server, since the named database may not exist.
            return IsDbExists(connectionParams.DatabaseName, BuildMasterConnectionString(connectionParams));
        }

        /// <summary>
        /// Creates an empty database named by the parameters on their server, connecting through
        /// master.
        /// </summary>
        public static void CreateDatabase(SqlConnectionParameters connectionParams)
        {
            using (var connection = new SqlConnection(BuildMasterConnectionString(connectionParams)))
            {
                connection.Open();
                // A database name can't be a query parameter, so it is bracket-quoted with every ]
                // doubled, e.g. ab]c becomes [ab]]c]; timeout 0 means no limit.
                new SqlCommand(string.Format("CREATE DATABASE [{0}]", connectionParams.DatabaseName.Replace("]", "]]")), connection)
                    {
                        CommandTimeout = 0
                    }.ExecuteNonQuery();
            }
        }

        /// <summary>
        /// When off, changes to already tracked entities go unnoticed until change detection runs,
        /// so SaveChanges can miss them; TrackerEnabled sets the same flag.
        /// </summary>
        public bool AutoDetectChangesEnabled
        {
            get
            {
                return _context.Configuration.AutoDetectChangesEnabled;
            }
            set
            {
                _context.Configuration.AutoDetectChangesEnabled = value;
            }
        }

        /// <summary>
        /// Takes a plain SQL Server connection string and sets a 60-second command timeout, which
        /// ExecuteQuery later raises to DefaultCommandTimeout.
        /// </summary>
        public UnitOfWorkBase(string connectionString)
        {
            _context = GetMainContext(connectionString);
            ((IObjectContextAdapter)_context).ObjectContext.CommandTimeout = 60;
        }

        /// <summary>
        /// commandTimeout is in seconds; MaxPoolSize 1024 lifts the SqlClient pool limit above its
        /// default of 100 for this connection string.
        /// </summary>
        public UnitOfWorkBase(string serverName, string dbName, string login, string password, int commandTimeout, bool enlist = false)
        {
            var connStrBuilder = new SqlConnectionStringBuilder();
            connStrBuilder.DataSource = serverName;
            connStrBuilder.InitialCatalog = dbName;
            connStrBuilder.IntegratedSecurity = false;
            connStrBuilder.UserID = login;
            connStrBuilder.Password = password;
            connStrBuilder.ConnectTimeout = DefaultConnectionTimeout;
            connStrBuilder.Enlist = enlist;
            connStrBuilder.MaxPoolSize = 1024;
            _context = GetMainContext(connStrBuilder.ToString());
            ((IObjectContextAdapter)_context).ObjectContext.CommandTimeout = commandTimeout;
        }
        public UnitOfWorkBase(string serverName, string dbName, string login, string password, bool enlist = false)
            : this(serverName, dbName, login, password, DefaultCommandTimeout, enlist)
        {
        }

        public UnitOfWorkBase(SqlConnectionParameters connectionParams)
            : this(connectionParams.ServerName, connectionParams.DatabaseName, connectionParams.DbAdminLogin, connectionParams.DbAdminPassword, false)
        {
        }

        public UnitOfWorkBase(int commandTimeout)
            : this(Current.ServerName, Current.DatabaseName, Current.DbAdminLogin, Current.DbAdminPassword, commandTimeout)
        {
        }

        public UnitOfWorkBase(bool enlist = false)
            : this(Current.ServerName, Current.DatabaseName, Current.DbAdminLogin, Current.DbAdminPassword, enlist)
        {
        }

        #region Validation

        /// <summary>
        /// Validates the tracked Added and Modified entities without saving; an empty result means
        /// all passed.
        /// </summary>
        public IEnumerable<DbEntityValidationResult> Validate()
        {
            return _context.GetValidationErrors();
        }

        public DbEntityValidationResult Validate<T>(T item) where T : class
        {
            return item != null
                       ? _context.Entry(item).GetValidationResult()
                       : null;
        }

        #endregion

        #region Repository implementaion

        public DbSet<T> DbSet<T>() where T : class
        {
            return _context.Set<T>();
        }

        /// <summary>
        /// Only this entity leaves tracking; Entry throws for a null entity.
        /// </summary>
        public void Detach(object entity)
        {
            _context.Entry(entity).State = System.Data.Entity.EntityState.Detached;
        }

        /// <summary>
        /// Saves all tracked changes behind two guards: when Current.IsOnlineClient is false the
        /// identity check must pass first, and unless Current.IsMain is set, saving is refused
        /// while the option of type 44 has the value "1". Errors come back as ApplicationException
        /// with readable text.
        /// </summary>
        public virtual void SaveChanges()
        {
            if (!Current.IsOnlineClient)
            {
                using (var unitOfWork = new UnitOfWorkPlatform())
                {
                    // Null means the check passed or could not run; any text describes an identity
                    // value outside its expected range.
                    var checkResult = unitOfWork.CheckGenerators();
                    if (checkResult != null)
                    {
                        // The generators are recalculated before throwing, so repeating the same
                        // save can succeed; nothing has been written and the changes stay tracked
                        // in the context.
                        unitOfWork.RecalcGenerators();
                        throw new System.ApplicationException("Обнаружены сбитые генераторы в базе данных. " + Environment.NewLine + checkResult + Environment.NewLine + "Пересчет генераторов проведен АВТОМАТИЧЕСКИ. Проведите сохранение записи повторно.");
                    }
                }
            }

            using (var unitOfWork = new UnitOfWorkPlatform())
            {
                // Short-circuits on the main database, where the option is never read.
                if (Current.IsMain || new PlatformOptionDAO(unitOfWork).GetByOptionTypeId(44L).ValueData != "1")
                {
                    try
                    {
                        _context.SaveChanges();
                    }
                    catch (DbEntityValidationException ex)
                    {
                        // Joins every validation error of every entity into one message, one line
                        // each, naming the entity by its ToString and the property when there is
                        // one.
                        string errorMessage = string.Empty;
                        foreach (var item in ex.EntityValidationErrors)
                        {
                            foreach (var validationError in item.ValidationErrors)
                            {
                                if (!string.IsNullOrWhiteSpace(validationError.PropertyName))
                                {
                                    errorMessage = errorMessage + Environment.NewLine + string.Format("Не пройдена проверка записи {0}, поле \"{1}\". Ошибка \"{2}\".", item.Entry.Entity, validationError.PropertyName, validationError.ErrorMessage);
                                }
                                else
                                {
                                    errorMessage = errorMessage + Environment.NewLine + string.Format("Не пройдена проверка записи {0}. Ошибка \"{1}\".", item.Entry.Entity, validationError.ErrorMessage);
                                }
                            }
                        }

                        throw new System.ApplicationException(errorMessage);
                    }
                    catch (DbUpdateException dbUpdateException)
                    {
                        // Walks down at most nine InnerException links to the deepest cause; for a
                        // chain DbUpdateException, UpdateException, SqlException it stops at the
                        // SqlException after two steps.
                        System.Exception exceptionCurrent = dbUpdateException;
                        for (int i = 1; i < 10; i++)
                        {
                            if (exceptionCurrent.InnerException == null)
                            {
                                break;
                            }

                            exceptionCurrent = exceptionCurrent.InnerException;
                        }

                        // When the SQL Server error text names either of these two indexes, the
                        // user is told the special-product form was already issued by another
                        // user; any other update failure keeps the original exception as
                        // InnerException.
                        if (exceptionCurrent is SqlException && exceptionCurrent.Message != null
                            && (exceptionCurrent.Message.Contains("IX_OperationSpecialDocument") || exceptionCurrent.Message.Contains("IX_CheckSpecialDocumentIssueStateType")))
                        {
                            throw new System.ApplicationException("Один из выдаваемых бланков спецпродукции уже выдан другим пользователем! Выберите другой бланк!");
                        }

                        throw new System.ApplicationException("Ошибка сохранения в базу данных.", dbUpdateException);
                    }
                }
                else
                {
                    // Reached when the option blocks saving; the message says saving is forbidden
                    // during data exchange.
                    throw new System.ApplicationException("Сохранение записи запрещено, производится обмен данных.");
                }
            }
        }

        /// <summary>
        /// Saves with the same validation-error text as SaveChanges but without the generator or
        /// option checks and without the special case for the two indexes.
        /// </summary>
        public void SaveChangesWithoutCheck()
        {
            try
            {
                _context.SaveChanges();
            }
            catch (DbEntityValidationException ex)
            {
                string errorMessage = string.Empty;
                foreach (var item in ex.EntityValidationErrors)
                {
                    foreach (var validationError in item.ValidationErrors)
                    {
                        if (!string.IsNullOrWhiteSpace(validationError.PropertyName))
                        {
                            errorMessage = errorMessage + Environment.NewLine +
                                           string.Format("Не пройдена проверка записи {0}, поле \"{1}\". Ошибка \"{2}\".",
                                                         item.Entry.Entity, validationError.PropertyName,
                                                         validationError.ErrorMessage);
                        }
                        else
                        {
                            errorMessage = errorMessage + Environment.NewLine +
                                           string.Format("Не пройдена проверка записи {0}. Ошибка \"{1}\".",
                                                         item.Entry.Entity,
                                                         validationError.ErrorMessage);
                        }
                    }
                }

                throw new System.ApplicationException(errorMessage);
            }
            catch (DbUpdateException dbUpdateException)
            {
                throw new System.ApplicationException("Ошибка сохранения в базу данных.", dbUpdateException);
            }
        }
        #endregion Repository implementaion

        #region IDisposable

        /// <summary>
        /// Detaching first leaves entities that callers still hold untracked before the context
        /// goes; a second call does nothing because _context is then null.
        /// </summary>
        public void Dispose()
        {
            if (_context != null)
            {
                _context.ClearEntities();
                _context.Dispose();
                _context = null;
            }
        }

        #endregion IDisposable

        #region ACCESS

        public void RebuildIndexes()
        {
            this.ExecuteCommand("exec spRebuildIndexes");
        }

        /// <summary>
        /// Reads the database server's clock; local machine time is used only when the query yields
        /// no value.
        /// </summary>
        public DateTime GetServerDateTime()
        {
            var data = ExecuteQuery<DateTime?>(@"SELECT GETDATE()").FirstOrDefault();
            if (data.HasValue)
            {
                return data.Value;
            }
            else
            {
                return DateTime.Now;
            }
        }

        public void RecalcGenerators()
        {
            ExecuteCommand("exec spRecalcGenerators");
        }

        /// <summary>
        /// Checks that the identity values of PersonSet and OperationSet lie in the range computed
        /// from the Current region, inspectorate and workplace codes, returning a message for the
        /// first table outside it and null otherwise.
        /// </summary>
        public string CheckGenerators()
        {
            try
            {
                int dbInspectorateCode = Current.DbInspectorateCode.Value == 0 ? 999 : Current.DbInspectorateCode.Value;
                // Each workplace gets a block of 10^11 ids; e.g. region 77, inspectorate 0 (taken
                // as 999) and workplace 3 give start 77,999,300,000,000,000 and end
                // 77,999,399,999,999,999.
                long startId = Current.DbWorkplaceCode.Value * Convert.ToInt64(Math.Pow(10, 11)) + dbInspectorateCode * Convert.ToInt64(Math.Pow(10, 12)) + Current.DbRegionCode.Value * Convert.ToInt64(Math.Pow(10, 15));
                long endId = (Current.DbWorkplaceCode.Value + 1) * Convert.ToInt64(Math.Pow(10, 11)) + dbInspectorateCode * Convert.ToInt64(Math.Pow(10, 12)) + Current.DbRegionCode.Value * Convert.ToInt64(Math.Pow(10, 15)) - 1;

                // IDENT_CURRENT returns numeric, so it is cast to bigint to read into a long; an
                // empty result reads as 0.
                long identLong = ExecuteQuery<long>("SELECT CAST(IDENT_CURRENT('PersonSet') AS bigint)").FirstOrDefault();
                if (identLong < startId || identLong > endId)
                {
                    return string.Format("Генератор номеров таблицы Лицо имеет неверное значение {0}. Требуется значение между {1} и {2}.", identLong, startId, endId);
                }

                identLong = ExecuteQuery<long>("SELECT CAST(IDENT_CURRENT('OperationSet') AS bigint)").FirstOrDefault();
                if (identLong < startId || identLong > endId)
                {
                    return string.Format("Генератор номеров таблицы Операции имеет неверное значение {0}. Требуется значение между {1} и {2}.", identLong, startId, endId);
                }
            }
            catch
            {
            }

            // Also reached when any step above throws, so a failed check counts as passed.
            return null;
        }

        /// <summary>
        /// Leaves the checking to the spCheckGenerators procedure; an error it raises is returned
        /// as text, and null means it ran without one.
        /// </summary>
        public string CheckGeneratorsFull()
        {
            try
            {
                this.ExecuteCommand("exec spCheckGenerators");
            }
            catch (Exception ex)
            {
                return ex.Message;
            }

            return null;
        }



        /// <summary>
        /// Shrinks the database named in Current, not necessarily the one this context is connected
        /// to; the name is quoted as in CreateDatabase.
        /// </summary>
        public void Shrink()
        {
            ExecuteCommand("DBCC SHRINKDATABASE([" + Current.DatabaseName.Replace("]", "]]") + "])");
        }

        /// <summary>
        /// Returns the command's result, usually rows affected; {0}-style placeholders in query
        /// become parameters filled from parameters.
        /// </summary>
        public int ExecuteCommand(string query, params object[] parameters)
        {
            return _context.Database.ExecuteSqlCommand(query, parameters);
        }

        public string BuildQueryString(string query, params object[] parameters)
        {
            for (int i = 0; parameters != null && i < parameters.Length; i++)
            {
                string partParameter = "{" + i.ToString() + "}";
                if (query.IndexOf(partParameter) == -1) partParameter = "@p" + i.ToString();
                if (parameters[i] == null)
                    query = query.Replace(partParameter, "NULL");
                else if (parameters[i] is bool)
                    query = query.Replace(partParameter, (bool)parameters[i] ? "1" : "0");
                else if (parameters[i] is string)
                    query = query.Replace(partParameter, "'" + parameters[i].ToString().Replace("'", "''") + "'");
                else if (parameters[i] is decimal && parameters[i] != null)
                    query = query.Replace(partParameter, "'" + parameters[i].ToString().Replace(",", ".") + "'");
                else if (parameters[i] is DateTime)
                    query = query.Replace(partParameter, "'" + string.Format("{0:yyyyMMdd HH:mm:ss.fff}", (DateTime)parameters[i]) + "'");
                else
                    query = query.Replace(partParameter, parameters[i].ToString());
            }

            return query;
        }

        /// <summary>
        /// Sets the timeout on the shared context, so later commands on this unit of work keep it;
        /// the query runs only when the result is enumerated, and a null parameters array becomes
        /// empty.
        /// </summary>
        public IEnumerable<T> ExecuteQuery<T>(string query, params object[] parameters)
        {
            ((IObjectContextAdapter)_context).ObjectContext.CommandTimeout = DefaultCommandTimeout;
            return _context.Database.SqlQuery<T>(query, parameters ?? new object[0]);
        }

        public IEnumerable<T> ExecuteQueryWithoutBuildQuery<T>(string query)
        {
            ((IObjectContextAdapter)_context).ObjectContext.CommandTimeout = DefaultCommandTimeout;
            return _context.Database.SqlQuery<T>(query);
        }

        #endregion ACCESS

        #region CLEAR

        public void TrackerEnabled(bool isEnabled)
        {
            _context.Configuration.AutoDetectChangesEnabled = isEnabled;
        }

        #endregion CLEAR

        public virtual string GetTableName<T>() where T : DomainObject
        {
            return _context.GetTableName<T>();
        }

        /// <summary>
        /// Looks in sysobjects for a trigger named OperationSet_log_insert; any error is reported
        /// as false.
        /// </summary>
        public bool IsExistLogTriggers()
        {
            try
            {
                // Получаем результат из БД
                if (ExecuteQuery<int>("if exists (select * from dbo.sysobjects where id = object_id('OperationSet_log_insert') and OBJECTPROPERTY(id, 'IsTrigger') = 1) Select 1 else Select 0").FirstOrDefault() == 1)
                {
                    return true;
                }

                return false;
            }
            catch
            {
                return false;
            }
        }
    }
}
