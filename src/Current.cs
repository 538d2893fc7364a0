/*
 * Holds per-user and per-process context for the data layer as static members: region,
 * inspectorate, login, inspector, rights, database identity codes and various client settings.
 * Most user-related getters look for a SessionData object under the "SessionData" session key when
 * an HttpContext exists, and fall back to private static fields otherwise. This lets the same
 * calls serve both web requests and a process with no request context. The setters of those
 * properties write only the static fields, so inside a request their getters keep returning the
 * session values. SetValues fills the fields from an Inspector and then reads database codes
 * through DbVersionDAO, and several properties open a fresh UnitOfWorkPlatform on every read.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using System.Reflection;
using System.Diagnostics;
using System.Collections.Concurrent;
using System.Linq;
using System.Web;
using System.Windows.Forms;

using IS.DaldeNia.Platform.Core.Data;
using System.Web.Security;

namespace IS.DaldeNia.Platform.DAL.Common
{
    public static class Current
    {
        /// <summary>
        /// Fallback storage returned by the session-aware getters when there is no HttpContext;
        /// written only by the public setters, including the ones SetValues calls.
        /// </summary>
        private static byte _regionCode;
        private static int _inspectorateCode;
        private static int _netNumber;
        private static string _login;
        private static bool _isSupport;
        private static List<long> _delegatedInspectorsIds;
        private static Inspector _inspector;
        private static Inspectorate _inspectorate;
        private static Region _region;
        private static List<UserRights> _userRights;
        /// <summary>
        /// Each read opens its own unit of work and loads the region option with key 221. A stored
        /// value of "0" counts as unset and is replaced by the default "1.16.5"; any other value,
        /// including an empty string, is returned as is.
        /// </summary>
        public static string VersionGISGMP{
            get
            {
                using (UnitOfWorkPlatform unitOfWork = new UnitOfWorkPlatform())
                {
                    string verionGISGMP = new PlatformRegionOptionDAO(unitOfWork).Get(221L).ValueData;
                    return verionGISGMP != "0" ? verionGISGMP : "1.16.5";
                }
            }
        }

        public static decimal? VersionSMEVService { get; set; }

        public static string VersionFSSPService { get; set; }

        public static DateTime? CertDate { get; set; }

        /// <summary>
        /// Only the integer parts are compared, because casting a decimal to int truncates. With
        /// ValidVersionSMEVService at 17.01, a VersionSMEVService of 17.99 gives 17 == 17 and
        /// counts as valid, while 18.0 does not. A null version gives false.
        /// </summary>
        public static bool IsValidVersionSMEVService
        {
            get
            {
                if (VersionSMEVService.HasValue &&
                    (int)ValidVersionSMEVService == (int)VersionSMEVService.Value)
                {
                    return true;
                }
                return false;
            }
        }

        /// <summary>
        /// The lifted comparison on a nullable DateTime is false when CertDate is null. The result
        /// is true only when a date is set and lies after the local current time.
        /// </summary>
        public static bool IsNotValidCertificateDate
        {
            get
            {
                var now = DateTime.Now;
                if (CertDate > now)
                {
                    return true;
                }
                return false;
            }
        }
        
        /// <summary>
        /// This getter also requires a non-null Session, so a request without session state falls
        /// back to the static field. With a session present, a missing SessionData throws instead
        /// of falling back.
        /// </summary>
        public static byte RegionCode
        {
            get
            {
                if (HttpContext.Current != null && HttpContext.Current.Session != null)
                {
                    var sessionData = HttpContext.Current.Session["SessionData"] as SessionData;

                    if (sessionData != null)
                        return sessionData.RegionCode;

                    throw new Exception("Отсутствует SessionData, свойство RegionCode!");
                }
                return _regionCode;
            }

            set
            {
                _regionCode = value;
            }

        }

        /// <summary>
        /// Inside a request the code comes from SessionData, and a missing SessionData throws.
        /// Outside a request the static field is returned, as set by SetValues from the loaded
        /// inspectorate.
        /// </summary>
        public static int InspectorateCode
        {
            get
            {
                if (HttpContext.Current != null)
                {
                    var sessionData = HttpContext.Current.Session["SessionData"] as SessionData;

                    if (sessionData != null)
                        return sessionData.InspectorateCode;

                    throw new Exception("Отсутствует SessionData, свойство InspectorateCode!");
                }
                return _inspectorateCode;
            }
            set
            {
                _inspectorateCode = value;
            }
        }

        public static int WorkplaceCode { get; set; }

        public static int NetNumber
        {
            get
            {
                if (HttpContext.Current != null)
                {
                    var sessionData = HttpContext.Current.Session["SessionData"] as SessionData;

                    if (sessionData != null)
                        return sessionData.NetNumber;

                    throw new Exception("Отсутствует SessionData, свойство NetNumber!");
                }
                return _netNumber;
            }
            set
            {
                // The comparison only skips assigning a value that is already stored; the result
                // is the same either way.
                if (value != _netNumber)
                    _netNumber = value;
            }
        }

        /// <summary>
        /// Inside a request this returns the session item "Idx" as a per-session identifier in
        /// place of a host name. Outside a request it returns the local Environment.MachineName.
        /// </summary>
        public static  string MachineName
        {
            get
            {
                if (HttpContext.Current != null)
                {
                    var sessionId = HttpContext.Current.Session["Idx"].ToString();

                    if (string.IsNullOrEmpty(sessionId))
                        throw new Exception("Отсутствует SessionId, свойство NetNumber!");
                    return sessionId;
                }
                return Environment.MachineName;
            }
        }

        public static int Year { get; set; }
        public static string ServerName { get; set; }
        public static string DatabaseName { get; set; }
        public static string LicenseName { get; set; }
        public static string Login {
            get
            {
                if (HttpContext.Current != null)
                {
                    var sessionData = HttpContext.Current.Session["SessionData"] as SessionData;

                    if (sessionData != null)
                        return sessionData.Login;

                    throw new Exception("Отсутствует SessionData, свойство Login!");
                }
                return _login;
            }
            set
            {
                _login = value;
            }
        }
        public static long LoginAttempt_Id { get; set; }
        public static string Password { get; set; }
        public static string DbAdminLogin { get; set; }
        public static string DbAdminPassword { get; set; }
        public static string ActivationCode { get; set; }
        /// <summary>
        /// Any positive WorkplaceCode counts as a mobile workplace; the default of zero and
        /// negative values do not.
        /// </summary>
        public static bool IsMobile { get { return WorkplaceCode > 0; } }
        /// <summary>
        /// Login must be exactly the empty string, not null, and InspectorateCode must be 0 through
        /// IsMain.
        /// </summary>
        public static bool IsSA { get { return Login == string.Empty && IsMain; } }
        public static bool IsSupport
        {
            get
            {
                if (HttpContext.Current != null)
                {
                    var sessionData = HttpContext.Current.Session["SessionData"] as SessionData;

                    if (sessionData != null)
                        return sessionData.IsSupport;

                    throw new Exception("Отсутствует SessionData, свойство IsSupport!");
                }
                return _isSupport;
            }
            set
            {
                _isSupport = value;
            }
        }
        /// <summary>
        /// An inspectorate code of 0 marks the main installation; IsSA, IsOnlineClient and
        /// IsUniversal build on this.
        /// </summary>
        public static bool IsMain { get { return InspectorateCode == 0; } }
        /// <summary>
        /// Compares the user's inspectorate with the one recorded in the database. For example,
        /// user code 5 with database code 0 gives true. A null DbInspectorateCode is not equal to
        /// 0, so it gives false.
        /// </summary>
        public static bool IsOnlineClient { get { return InspectorateCode != 0 && DbInspectorateCode == 0; } }

        /// <summary>
        /// Each read opens a unit of work and loads the region option with key 73. IsUniversal
        /// treats a ValueData of exactly "1" as enabled.
        /// </summary>
        public static RegionOption AllowUniversalExchange
        {
            get
            {
                using (UnitOfWorkPlatform unitOfWork = new UnitOfWorkPlatform())
                {
                    return new PlatformRegionOptionDAO(unitOfWork).Get(73L);
                }
            }

        }

        /// <summary>
        /// Inside a request, an unauthenticated user without SessionData gets null rather than an
        /// exception. An authenticated user without SessionData makes the getter throw.
        /// </summary>
        public static List<long> DelegatedInspectorIds
        {
            get
            {
                if (HttpContext.Current != null)
                {
                    var sessionData = HttpContext.Current.Session["SessionData"] as SessionData;
                    if (sessionData == null && !HttpContext.Current.User.Identity.IsAuthenticated)
                    {
                        return null;
                    }

                    if (sessionData != null)
                        return sessionData.DelegatedInspectors;

                    throw new Exception("Отсутствует SessionData, свойство DelegatedInspectors");
                }
                return _delegatedInspectorsIds;
            }
            set
            {
                _delegatedInspectorsIds = value;
            }
        }
        /// <summary>
        /// Combines the session-null guard of RegionCode with the unauthenticated-null rule of
        /// DelegatedInspectorIds.
        /// </summary>
        public static Inspector Inspector
        {
            get
            {
                if (HttpContext.Current != null && HttpContext.Current.Session != null)
                {
                    var sessionData = HttpContext.Current.Session["SessionData"] as SessionData;
                    if (sessionData == null && !HttpContext.Current.User.Identity.IsAuthenticated)
                    {
                        return null;
                    }

                    if (sessionData != null)
                        return sessionData.Inspector;

                    throw new Exception("Отсутствует SessionData, свойство Inspector");
                }
                return _inspector;
            }

            set
            {
                _inspector = value;
            }

        }
        /// <summary>
        /// Dereferences Inspector directly, so it needs a non-null Inspector from the session or
        /// from SetValues.
        /// </summary>
        public static long Inspector_Id { get { return Inspector.Id; } }
        public static bool IsLoadingUsers { get; set; }
        /// <summary>
        /// Needs the Inspectorate flag plus one of three conditions: main, online client, or option
        /// "1". Short-circuit evaluation means the database option is read only when the flag is
        /// set and the user is neither main nor an online client.
        /// </summary>
        public static bool IsUniversal { get { return Inspectorate.IsUniversal && (IsMain || IsOnlineClient || AllowUniversalExchange.ValueData == "1"); } }

        public static Inspectorate Inspectorate
        {
            get
            {
                if (HttpContext.Current != null)
                {
                    var sessionData = HttpContext.Current.Session["SessionData"] as SessionData;

                    if (sessionData != null)
                        return sessionData.Inspectorate;

                    throw new Exception("Отсутствует SessionData, свойство Inspectorate!");
                }
                return _inspectorate;
            }
            set
            {
                _inspectorate = value;
            }
        }

        public static long Inspectorate_Id { get { return Inspectorate.Id;} }

        public static Region Region
        {
            get
            {
                if (HttpContext.Current != null)
                {
                    var sessionData = HttpContext.Current.Session["SessionData"] as SessionData;

                    if (sessionData != null)
                        return sessionData.Region;

                    throw new Exception("Отсутствует SessionData, свойство Region! get.");
                }
                return _region;                
            }
            set
            {
                _region = value;
            }
        }

        public static List<UserRights> UserRights
        {
            get
            {
                if (HttpContext.Current != null)
                {
                    var sessionData = HttpContext.Current.Session["SessionData"] as SessionData;

                    if (sessionData != null)
                        return sessionData.UserRights;

                    throw new Exception("Отсутствует SessionData, свойство UserRights!");
                }
                return _userRights;
            }
            set
            {
                _userRights = value;
            }
        }

        /// <summary>
        /// There is no HttpContext check here, so these task lists work only inside a web request.
        /// The setter changes the SessionData object and then stores it again under the same
        /// session key.
        /// </summary>
        public static Dictionary<long, Thread> ListTasksForReport
        {
            get
            {
                var sessionData = HttpContext.Current.Session["SessionData"] as SessionData;

                if (sessionData != null)
                    return sessionData.ListTasksForReport;

                throw new Exception("Отсутствует SessionData, свойство ListTasksForReport!");
            }

            set
            {
                var sessionData = HttpContext.Current.Session["SessionData"] as SessionData;

                if (sessionData != null)
                {
                    sessionData.ListTasksForReport = value;
                    HttpContext.Current.Session["SessionData"] = sessionData;
                    return;
                }
                
                throw new Exception("Отсутствует SessionData, свойство ListTasksForReport!");
            }
        }

        public static Dictionary<Guid, Upload> ListTasksForUploading
        {
            get
            {
                var sessionData = HttpContext.Current.Session["SessionData"] as SessionData;

                if (sessionData != null)
                    return sessionData.ListTasksForUploading;

                throw new Exception("Отсутствует SessionData, свойство ListTasksForUploading!");
            }

            set
            {
                var sessionData = HttpContext.Current.Session["SessionData"] as SessionData;

                if (sessionData != null)
                {
                    sessionData.ListTasksForUploading = value;
                    HttpContext.Current.Session["SessionData"] = sessionData;
                    return;
                }

                throw new Exception("Отсутствует SessionData, свойство ListTasksForUploading!");
            }
        }
        
        /// <summary>
        /// Uses the same session-only pattern as ListTasksForReport, with uploads keyed by Guid.
        /// </summary>
        public static Dictionary<Guid, Upload> ListFsspUploads
        {
            get
            {
                var sessionData = HttpContext.Current.Session["SessionData"] as SessionData;

                if (sessionData != null)
                    return sessionData.ListFsspUploads;

                throw new Exception("Отсутствует SessionData, свойство ListFsspUploads!");
            }
            set
            {
                var sessionData = HttpContext.Current.Session["SessionData"] as SessionData;

                if (sessionData != null)
                {
                    sessionData.ListFsspUploads = value;
                    HttpContext.Current.Session["SessionData"] = sessionData;
                    return;
                }

                throw new Exception("Отсутствует SessionData, свойство ListFsspUploads!");
            }
        }

        public static bool IsBokker { get; set; }

        /// <summary>
        /// Returns true if any entry matches both TableName and Rights by exact, case-sensitive
        /// string equality. Enumerable.Any throws ArgumentNullException when UserRights is null.
        /// </summary>
        public static bool UserHasRights(string tableName, string right)
        {
            return UserRights.Any(x => x.TableName == tableName && x.Rights == right);
        }

        /// <summary>
        /// A null value means SetDbRegionCode found no DbVersion record; inside a request the value
        /// comes from SessionData instead.
        /// </summary>
        public static int? DbRegionCode
        {
            get
            {
                if (HttpContext.Current != null)
                {
                    var sessionData = HttpContext.Current.Session["SessionData"] as SessionData;

                    if (sessionData != null)
                        return sessionData.DbRegionCode;

                    throw new Exception("Отсутствует SessionData, свойство DbRegionCode!");
                }
                return _dbRegionCode;
            }
            set
            {
                _dbRegionCode = value;
            }

        }

        private static int? _dbRegionCode;
        /// <summary>
        /// Loads the DbVersion record and copies its region code, or sets null when there is no
        /// record. Any failure, including the null case, is rethrown as an ApplicationException
        /// with the original as its inner exception.
        /// </summary>
        public static void SetDbRegionCode()
        {
            try
            {
                using (UnitOfWorkPlatform unitOfWork = new UnitOfWorkPlatform())
                {
                    DbVersion dbVersion = new DbVersionDAO(unitOfWork).Get();

                    if (dbVersion == null)
                    {
                        DbRegionCode = null;
                        return;
                    }
                    DbRegionCode = dbVersion.RegionCode;

                }
            }
            catch (Exception ex)
            {
                throw new ApplicationException("Ошибка при получении кода региона базы данных.", ex);
            }
        }

        public static int? DbInspectorateCode
        {
            get
            {
                if (HttpContext.Current != null)
                {
                    var sessionData = HttpContext.Current.Session["SessionData"] as SessionData;

                    if (sessionData != null)
                        return sessionData.DbInspectorateCode;

                    throw new Exception("Отсутствует SessionData, свойство DbInspectorateCode!");
                }
                return _dbInspectorateCode;
            }
            set
            {
                _dbInspectorateCode = value;
            }

        }

        private static int? _dbInspectorateCode;
        /// <summary>
        /// Uses the same steps as SetDbRegionCode; the stored inspectorate code feeds
        /// IsOnlineClient.
        /// </summary>
        public static void SetDbInspectorateCode()
        {
            try
            {
                using (UnitOfWorkPlatform unitOfWork = new UnitOfWorkPlatform())
                {
                    DbVersion dbVersion = new DbVersionDAO(unitOfWork).Get();

                    if (dbVersion == null)
                    {
                        DbInspectorateCode = null;
                        return;
                    }
                    DbInspectorateCode = dbVersion.InspectorateCode;
                }
            }
            catch (Exception ex)
            {
                throw new ApplicationException("Ошибка при получении кода инспекции базы данных.", ex);
            }
        }

        /// <summary>
        /// Unlike the region and inspectorate database codes, this is a plain auto-property with no
        /// session lookup.
        /// </summary>
        public static int? DbWorkplaceCode { get; set; }
        public static void SetDbWorkplaceCode()
        {
            try
            {
                using (UnitOfWorkPlatform unitOfWork = new UnitOfWorkPlatform())
                {
                    DbVersion dbVersion = new DbVersionDAO(unitOfWork).Get();

                    if (dbVersion == null)
                    {
                        DbWorkplaceCode = null;
                        return;
                    }
                    DbWorkplaceCode = dbVersion.WorkplaceCode;
                }
            }
            catch (Exception ex)
            {
                throw new ApplicationException("Ошибка при получении кода инспекции базы данных.", ex);
            }
        }

        /// <summary>
        /// Queried from the database on every read without caching; null means no DbVersion record
        /// exists. Failures are wrapped in an ApplicationException.
        /// </summary>
        public static int? DbVersion
        {
            get
            {
                try
                {
                    using (UnitOfWorkPlatform unitOfWork = new UnitOfWorkPlatform())
                    {
                        DbVersion dbVersion = new DbVersionDAO(unitOfWork).Get();

                        if (dbVersion == null)
                        {
                            return null;
                        }
                        return dbVersion.Version;
                    }
                }
                catch (Exception ex)
                {
                    throw new ApplicationException("Ошибка при получении версии базы данных.", ex);
                }
            }
        }

        /// <summary>
        /// Taken from the file version of the process's entry assembly, not from this library.
        /// </summary>
        public static string FullVersion
        {
            get
            {
                var o = FileVersionInfo.GetVersionInfo(Assembly.GetEntryAssembly().Location);
                return o.FileVersion;
            }
        }

        public static string Version
        {
            get
            {
                var o = FileVersionInfo.GetVersionInfo(Assembly.GetEntryAssembly().Location);
                var version = o.FileVersion;
                return version.Substring(0, version.Length - 2); ;
            }
        }

        public static int RequiredDbVersion = 1620;
        public static decimal ValidVersionSMEVService = 17.01M;

        /// <summary>
        /// Removes the dots from Version and parses the rest, so "2.5.3" becomes "253" and then
        /// 253. Convert.ToInt32 throws if the remaining text is not numeric.
        /// </summary>
        public static int VersionNumber
        {
            get { return Convert.ToInt32(Version.Replace(".", "")); }
        }

        public static bool SyncronizeNow { get; set; }
        public static int PercentSyncronize { get; set; }
        public static long TrafficUpload { get; set; }
        public static long TrafficDownload { get; set; }
        public static DateTime? NextSyncronizeDateUpload { get; set; }
        public static DateTime? NextSyncronizeDateDownload { get; set; }
        public static Thread SyncThread { get; set; }
        public static DateTime ServerDateTime { get; set; }
        public static PersonViewPlatform SelectedPersonInPersonDataForm { get; set; }
        public static bool IsVisibleGISGMP { get; set; }
        public static bool IsEsia { get; set; }

        public static string FolderPathChanges = "Изменения";
        public static string FolderPathManual = "Руководство пользователя";
        public static string FilenameChanges = "Изменения в версии";
        public static string FilenameManual = "Руководство по изменениям в версии";

        public static bool EnableLogs { get; set; }

        public static DateTime? ArchiveBeforeDate { get; set; }
        public static int? ArchivePeriod { get; set; }
        public static int? ArchiveType { get; set; }
        public static DateTime? ProhibitionBeforeDate { get; set; }
        public static int? ProhibitionPeriod { get; set; }
        public static int? ProhibitionType { get; set; }
        public static string FolderDeleteSettings = "Удаление настроек";

        /// <summary>
        /// The order matters: the inspector is stored first, and the inspectorate is loaded only
        /// when the inspector has an Inspectorate_Id. Otherwise the Inspectorate already returned
        /// by its getter supplies the codes. Codes are copied only when they are non-null. Rights
        /// are loaded by login, and then the database codes are read. The inspector must be
        /// non-null.
        /// </summary>
        public static void SetValues(Inspector inspector)
        {
            Inspector = inspector;

            if (inspector.Inspectorate_Id != null)
            {
                using (var unitOfWork = new UnitOfWorkPlatform())
                {
                    Inspectorate = new InspectorateDAO(unitOfWork).GetById(inspector.Inspectorate_Id.Value);
                }
            }

            if (Inspectorate != null)
            {
                if (Inspectorate.Code != null) 
                {
                    InspectorateCode = Inspectorate.Code.Value;
                }
                if (Inspectorate.RegionCode != null) 
                {
                    // The cast to byte runs in the default unchecked context, so a region code
                    // above 255 wraps; for example, 300 becomes 44.
                    RegionCode = (byte)Inspectorate.RegionCode.Value;
                }
            }
            UserRights = AdministrationDAO.GetUserRights(inspector.Login);

            // Each of these calls opens its own unit of work and wraps failures in an
            // ApplicationException. An error here surfaces after the inspector, inspectorate and
            // rights have already been stored.
            SetDbInspectorateCode();
            SetDbRegionCode();
        }

        private static object sync = new object();
        /// <summary>
        /// Uses double-checked locking. The outer test avoids taking the lock once the browser
        /// exists, and the inner test stops two threads that both saw null from creating two
        /// instances. The single instance is created on the thread that first reads the property.
        /// </summary>
        public static WebBrowser WebBrowser
        {
            get
            {
                if (_webBrowser == null)
                {
                    lock (sync)
                    {
                        if (_webBrowser == null)
                        {
                            _webBrowser = new WebBrowser();

                        }
                    }
                }
                return _webBrowser;
            }
        }
        private static WebBrowser _webBrowser;
        
        public static string AddressSmevService { get; set; }
        public static string AddressTaltatorOrderService { get; set; }

        /// <summary>
        /// Returns true only for region code 77; every other code gives false.
        /// </summary>
        public static bool IsTinyMCE(byte regionCode)
        {
            return regionCode == 77;
        }
    }
}
