/*
 * Static data-access helpers for user administration against a SQL Server database. They read a
 * user's table rights and form-control visibility through database functions, record and query
 * login attempts, check throttling, activity, password history and expiry, change passwords and
 * test one role. Every query goes through UnitOfWorkPlatform.AsAdmin(). Some methods pass values
 * as separate arguments to {0}-style placeholders. Others build the SQL text with string.Format or
 * concatenation and first pass user values through SqlLiteral or SqlIdentifier. The login-attempt
 * methods share LoginAttemptSet: AddLoginAttempt writes a row, UpdateCurrentLoginAttempt and
 * CloseCurrentLoginAttempt later touch that row by Id, and the lookups and lockout checks read
 * rows back by Login, Result and CreateAt. The password checks read PasswordChangeSet, which
 * PasswordChanged appends to.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.IO;
using System.Linq;
using IS.DaldeNia.Platform.Core.Data;
using IS.DaldeNia.Platform.Core.Data.Infrastructure.ParamQuery;
using IS.DaldeNia.Platform.Core.Data.Domain.Administration;
using IS.DaldeNia.Platform.Common;
using IS.DaldeNia.Platform.Core.Data.Infrastructure;

namespace IS.DaldeNia.Platform.DAL.Common
{
    /// <summary>
    /// Holds no instance state; the only shared data are the three public static lists of
    /// table-name and right-code pairs (IN, UP, DL), which any caller can read or change at run
    /// time.
    /// </summary>
    public static class AdministrationDAO
    {
        /// <summary>
        /// Получение прав текущего пользователя
        /// </summary>
        /// <returns></returns>
        public static List<UserRights> GetUserRights(string login)
        {
                // The login is passed as a separate argument to the {0} placeholder instead of
                // being formatted into the SQL text, so it needs no quoting here.
                var ret =
                    UnitOfWorkPlatform.AsAdmin().ExecuteQuery<UserRights>(
                        "SELECT * FROM [dbo].fnGetUserRights({0})", login);

                // The result is copied into a new list, so callers can modify it without affecting
                // the query result.
                return ret.ToList();
        }

        /// <summary>
        /// Общие права на доступ к регионам
        /// </summary>
        public static List<UserRights> DeleteRightsForBorough = new List<UserRights>
        {
            new UserRights { TableName = "[dbo].[CarSpecialNoteSet]", Rights = "IN" },
            new UserRights { TableName = "[dbo].[CarSpecialNoteSet]", Rights = "UP" },
            new UserRights { TableName = "[dbo].[CarSpecialNoteSet]", Rights = "DL" },
            new UserRights { TableName = "[dbo].[CarConstraintTypeSet]", Rights = "IN" },
            new UserRights { TableName = "[dbo].[CarConstraintTypeSet]", Rights = "UP" },
            new UserRights { TableName = "[dbo].[CarConstraintTypeSet]", Rights = "DL" },
            new UserRights { TableName = "[dbo].[ReasonIssuedSet]", Rights = "IN" },
            new UserRights { TableName = "[dbo].[ReasonIssuedSet]", Rights = "UP" },
            new UserRights { TableName = "[dbo].[ReasonIssuedSet]", Rights = "DL" },
            new UserRights { TableName = "[dbo].[CheckupResultForNoteSet]", Rights = "IN" },
            new UserRights { TableName = "[dbo].[CheckupResultForNoteSet]", Rights = "UP" },
            new UserRights { TableName = "[dbo].[CheckupResultForNoteSet]", Rights = "DL" },

            new UserRights { TableName = "[dbo].[EstablishedTemplateSet]", Rights = "IN" },
            new UserRights { TableName = "[dbo].[EstablishedTemplateSet]", Rights = "UP" },
            new UserRights { TableName = "[dbo].[EstablishedTemplateSet]", Rights = "DL" },
            new UserRights { TableName = "[dbo].[ViolationTemplateSet]", Rights = "IN" },
            new UserRights { TableName = "[dbo].[ViolationTemplateSet]", Rights = "UP" },
            new UserRights { TableName = "[dbo].[ViolationTemplateSet]", Rights = "DL" },
            new UserRights { TableName = "[dbo].[ProtocolSupplementTemplateSet]", Rights = "IN" },
            new UserRights { TableName = "[dbo].[ProtocolSupplementTemplateSet]", Rights = "UP" },
            new UserRights { TableName = "[dbo].[ProtocolSupplementTemplateSet]", Rights = "DL" },
            new UserRights { TableName = "[dbo].[ArticleViolationsSet]", Rights = "IN" },
            new UserRights { TableName = "[dbo].[ArticleViolationsSet]", Rights = "UP" },
            new UserRights { TableName = "[dbo].[ArticleViolationsSet]", Rights = "DL" },
            new UserRights { TableName = "[dbo].[AdministrativeAdmonishmentDispatchMethodSet]", Rights = "IN" },
            new UserRights { TableName = "[dbo].[AdministrativeAdmonishmentDispatchMethodSet]", Rights = "UP" },
            new UserRights { TableName = "[dbo].[AdministrativeAdmonishmentDispatchMethodSet]", Rights = "DL" },
            new UserRights { TableName = "[dbo].[AdministrativeAdmonishmentStatementTemplateSet]", Rights = "IN" },
            new UserRights { TableName = "[dbo].[AdministrativeAdmonishmentStatementTemplateSet]", Rights = "UP" },
            new UserRights { TableName = "[dbo].[AdministrativeAdmonishmentStatementTemplateSet]", Rights = "DL" },
            new UserRights { TableName = "[dbo].[WorkOnLineRaidEventTypeSet]", Rights = "IN" },
            new UserRights { TableName = "[dbo].[WorkOnLineRaidEventTypeSet]", Rights = "UP" },
            new UserRights { TableName = "[dbo].[WorkOnLineRaidEventTypeSet]", Rights = "DL" },
            new UserRights { TableName = "[dbo].[AttractionDocumentTypeSet]", Rights = "IN" },
            new UserRights { TableName = "[dbo].[AttractionDocumentTypeSet]", Rights = "UP" },
            new UserRights { TableName = "[dbo].[AttractionDocumentTypeSet]", Rights = "DL" },
            new UserRights { TableName = "[dbo].[EPGUStatementStatusNoteSet]", Rights = "IN" },
            new UserRights { TableName = "[dbo].[EPGUStatementStatusNoteSet]", Rights = "UP" },
            new UserRights { TableName = "[dbo].[EPGUStatementStatusNoteSet]", Rights = "DL" },
            new UserRights { TableName = "[dbo].[ReasonIssuedSet]", Rights = "IN" },
            new UserRights { TableName = "[dbo].[ReasonIssuedSet]", Rights = "UP" },
            new UserRights { TableName = "[dbo].[ReasonIssuedSet]", Rights = "DL" },
            new UserRights { TableName = "[dbo].[AdmonishmentStatementSet]", Rights = "IN" },
            new UserRights { TableName = "[dbo].[AdmonishmentStatementSet]", Rights = "UP" },
            new UserRights { TableName = "[dbo].[AdmonishmentStatementSet]", Rights = "DL" },
            new UserRights { TableName = "[dbo].[AdmonishmentDispatchMethodSet]", Rights = "IN" },
            new UserRights { TableName = "[dbo].[AdmonishmentDispatchMethodSet]", Rights = "UP" },
            new UserRights { TableName = "[dbo].[AdmonishmentDispatchMethodSet]", Rights = "DL" },
            new UserRights { TableName = "[dbo].[BusinessCalendarSet]", Rights = "UP" },
            new UserRights { TableName = "[dbo].[CityDistrictSet]", Rights = "IN" },
            new UserRights { TableName = "[dbo].[CityDistrictSet]", Rights = "UP" },
            new UserRights { TableName = "[dbo].[CityDistrictSet]", Rights = "DL" },
            new UserRights { TableName = "[dbo].[RuralSettlementSet]", Rights = "IN" },
            new UserRights { TableName = "[dbo].[RuralSettlementSet]", Rights = "UP" },
            new UserRights { TableName = "[dbo].[RuralSettlementSet]", Rights = "DL" },
            new UserRights { TableName = "[dbo].[QRCodeCategorySet]", Rights = "IN" },
            new UserRights { TableName = "[dbo].[QRCodeCategorySet]", Rights = "UP" },
            new UserRights { TableName = "[dbo].[QRCodeCategorySet]", Rights = "DL" },
            new UserRights { TableName = "[dbo].[InspectorateSet]", Rights = "IN" },
            new UserRights { TableName = "[dbo].[InspectorateSet]", Rights = "DL" },
            new UserRights { TableName = "[dbo].[GEPSTemplateSet]", Rights = "IN" },
            new UserRights { TableName = "[dbo].[GEPSTemplateSet]", Rights = "UP" },
            new UserRights { TableName = "[dbo].[GEPSTemplateSet]", Rights = "DL" }
        };

        /// <summary>
        /// Права на доступ к регионам
        /// </summary>
        public static List<UserRights> AddRightsForRegion = new List<UserRights>
        {
            new UserRights { TableName = "[dbo].[ReasonIssuedSet]", Rights = "IN" },
            new UserRights { TableName = "[dbo].[ReasonIssuedSet]", Rights = "UP" },
            new UserRights { TableName = "[dbo].[ReasonIssuedSet]", Rights = "DL" },
            new UserRights { TableName = "[dbo].[AbbreviationSet]", Rights = "IN" },
            new UserRights { TableName = "[dbo].[AbbreviationSet]", Rights = "UP" },
            new UserRights { TableName = "[dbo].[AbbreviationSet]", Rights = "DL" },
            new UserRights { TableName = "[dbo].[KBKSet]", Rights = "IN" },
            new UserRights { TableName = "[dbo].[KBKSet]", Rights = "UP" },
            new UserRights { TableName = "[dbo].[KBKSet]", Rights = "DL" },
            new UserRights { TableName = "[dbo].[PaidActionTypeSet]", Rights = "IN" },
            new UserRights { TableName = "[dbo].[PaidActionTypeSet]", Rights = "UP" },
            new UserRights { TableName = "[dbo].[PaidActionTypeSet]", Rights = "DL" },
            new UserRights { TableName = "[dbo].[QRCodeCategorySet]", Rights = "IN" },
            new UserRights { TableName = "[dbo].[QRCodeCategorySet]", Rights = "UP" },
            new UserRights { TableName = "[dbo].[QRCodeCategorySet]", Rights = "DL" },
            new UserRights { TableName = "[dbo].[CarSpecialNoteSet]", Rights = "IN" },
            new UserRights { TableName = "[dbo].[CarSpecialNoteSet]", Rights = "UP" },
            new UserRights { TableName = "[dbo].[CarSpecialNoteSet]", Rights = "DL" },
            new UserRights { TableName = "[dbo].[CarConstraintTypeSet]", Rights = "IN" },
            new UserRights { TableName = "[dbo].[CarConstraintTypeSet]", Rights = "UP" },
            new UserRights { TableName = "[dbo].[CarConstraintTypeSet]", Rights = "DL" },
            new UserRights { TableName = "[dbo].[OwnershipDocumentTypeSet]", Rights = "IN" },
            new UserRights { TableName = "[dbo].[OwnershipDocumentTypeSet]", Rights = "UP" },
            new UserRights { TableName = "[dbo].[OwnershipDocumentTypeSet]", Rights = "DL" },
            new UserRights { TableName = "[dbo].[AggregateDocumentTypeSet]", Rights = "IN" },
            new UserRights { TableName = "[dbo].[AggregateDocumentTypeSet]", Rights = "UP" },
            new UserRights { TableName = "[dbo].[AggregateDocumentTypeSet]", Rights = "DL" },
            new UserRights { TableName = "[dbo].[SubmittedDocumentTypeSet]", Rights = "IN" },
            new UserRights { TableName = "[dbo].[SubmittedDocumentTypeSet]", Rights = "UP" },
            new UserRights { TableName = "[dbo].[SubmittedDocumentTypeSet]", Rights = "DL" },
            new UserRights { TableName = "[dbo].[CarTypeSet]", Rights = "UP" },
            new UserRights { TableName = "[dbo].[CheckupResultForNoteSet]", Rights = "IN" },
            new UserRights { TableName = "[dbo].[CheckupResultForNoteSet]", Rights = "UP" },
            new UserRights { TableName = "[dbo].[CheckupResultForNoteSet]", Rights = "DL" },
            new UserRights { TableName = "[dbo].[SupplierSet]", Rights = "IN" },
            new UserRights { TableName = "[dbo].[SupplierSet]", Rights = "UP" },
            new UserRights { TableName = "[dbo].[SupplierSet]", Rights = "DL" },
            new UserRights { TableName = "[dbo].[SubtypeSet]", Rights = "IN" },
            new UserRights { TableName = "[dbo].[SubtypeSet]", Rights = "UP" },
            new UserRights { TableName = "[dbo].[SubtypeSet]", Rights = "DL" },
            new UserRights { TableName = "[dbo].[EducationDocumentTypeSet]", Rights = "IN" },
            new UserRights { TableName = "[dbo].[EducationDocumentTypeSet]", Rights = "UP" },
            new UserRights { TableName = "[dbo].[EducationDocumentTypeSet]", Rights = "DL" },
            new UserRights { TableName = "[dbo].[CertificateFinallySet]", Rights = "IN" },
            new UserRights { TableName = "[dbo].[CertificateFinallySet]", Rights = "UP" },
            new UserRights { TableName = "[dbo].[CertificateFinallySet]", Rights = "DL" },
            new UserRights { TableName = "[dbo].[EstablishedTemplateSet]", Rights = "IN" },
            new UserRights { TableName = "[dbo].[EstablishedTemplateSet]", Rights = "UP" },
            new UserRights { TableName = "[dbo].[EstablishedTemplateSet]", Rights = "DL" },
            new UserRights { TableName = "[dbo].[ViolationTemplateSet]", Rights = "IN" },
            new UserRights { TableName = "[dbo].[ViolationTemplateSet]", Rights = "UP" },
            new UserRights { TableName = "[dbo].[ViolationTemplateSet]", Rights = "DL" },
            new UserRights { TableName = "[dbo].[ProtocolSupplementTemplateSet]", Rights = "IN" },
            new UserRights { TableName = "[dbo].[ProtocolSupplementTemplateSet]", Rights = "UP" },
            new UserRights { TableName = "[dbo].[ProtocolSupplementTemplateSet]", Rights = "DL" },
            new UserRights { TableName = "[dbo].[PercentDiscountTypeSet]", Rights = "IN" },
            new UserRights { TableName = "[dbo].[PercentDiscountTypeSet]", Rights = "UP" },
            new UserRights { TableName = "[dbo].[PercentDiscountTypeSet]", Rights = "DL" },
            new UserRights { TableName = "[dbo].[EPGUInspectorateMappingSet]", Rights = "IN" },
            new UserRights { TableName = "[dbo].[EPGUInspectorateMappingSet]", Rights = "UP" },
            new UserRights { TableName = "[dbo].[EPGUInspectorateMappingSet]", Rights = "DL" },
            new UserRights { TableName = "[dbo].[EPGUServiceGroupSet]", Rights = "UP" },
            new UserRights { TableName = "[dbo].[EPGUServiceTypeSet]", Rights = "UP" },
            new UserRights { TableName = "[dbo].[WorkOnLineRaidEventTypeSet]", Rights = "IN" },
            new UserRights { TableName = "[dbo].[WorkOnLineRaidEventTypeSet]", Rights = "UP" },
            new UserRights { TableName = "[dbo].[WorkOnLineRaidEventTypeSet]", Rights = "DL" },
            new UserRights { TableName = "[dbo].[ArticleViolationsSet]", Rights = "IN" },
            new UserRights { TableName = "[dbo].[ArticleViolationsSet]", Rights = "UP" },
            new UserRights { TableName = "[dbo].[ArticleViolationsSet]", Rights = "DL" },
            new UserRights { TableName = "[dbo].[AdministrativeAdmonishmentDispatchMethodSet]", Rights = "IN" },
            new UserRights { TableName = "[dbo].[AdministrativeAdmonishmentDispatchMethodSet]", Rights = "UP" },
            new UserRights { TableName = "[dbo].[AdministrativeAdmonishmentDispatchMethodSet]", Rights = "DL" },
            new UserRights { TableName = "[dbo].[AdministrativeAdmonishmentStatementTemplateSet]", Rights = "IN" },
            new UserRights { TableName = "[dbo].[AdministrativeAdmonishmentStatementTemplateSet]", Rights = "UP" },
            new UserRights { TableName = "[dbo].[AdministrativeAdmonishmentStatementTemplateSet]", Rights = "DL" },
            new UserRights { TableName = "[dbo].[AttractionSuspensionReasonSet]", Rights = "IN" },
            new UserRights { TableName = "[dbo].[AttractionSuspensionReasonSet]", Rights = "UP" },
            new UserRights { TableName = "[dbo].[AttractionSuspensionReasonSet]", Rights = "DL" },
            new UserRights { TableName = "[dbo].[AttractionDocumentTypeSet]", Rights = "IN" },
            new UserRights { TableName = "[dbo].[AttractionDocumentTypeSet]", Rights = "UP" },
            new UserRights { TableName = "[dbo].[AttractionDocumentTypeSet]", Rights = "DL" },
            new UserRights { TableName = "[dbo].[EPGUStatementStatusNoteSet]", Rights = "IN" },
            new UserRights { TableName = "[dbo].[EPGUStatementStatusNoteSet]", Rights = "UP" },
            new UserRights { TableName = "[dbo].[EPGUStatementStatusNoteSet]", Rights = "DL" },
            new UserRights { TableName = "[dbo].[AdmonishmentStatementSet]", Rights = "IN" },
            new UserRights { TableName = "[dbo].[AdmonishmentStatementSet]", Rights = "UP" },
            new UserRights { TableName = "[dbo].[AdmonishmentStatementSet]", Rights = "DL" },
            new UserRights { TableName = "[dbo].[AdmonishmentDispatchMethodSet]", Rights = "IN" },
            new UserRights { TableName = "[dbo].[AdmonishmentDispatchMethodSet]", Rights = "UP" },
            new UserRights { TableName = "[dbo].[AdmonishmentDispatchMethodSet]", Rights = "DL" },
            new UserRights { TableName = "[dbo].[BusinessCalendarSet]", Rights = "UP" },
            new UserRights { TableName = "[dbo].[CityDistrictSet]", Rights = "IN" },
            new UserRights { TableName = "[dbo].[CityDistrictSet]", Rights = "UP" },
            new UserRights { TableName = "[dbo].[CityDistrictSet]", Rights = "DL" },
            new UserRights { TableName = "[dbo].[RuralSettlementSet]", Rights = "IN" },
            new UserRights { TableName = "[dbo].[RuralSettlementSet]", Rights = "UP" },
            new UserRights { TableName = "[dbo].[RuralSettlementSet]", Rights = "DL" },
            new UserRights { TableName = "[dbo].[QRCodeCategorySet]", Rights = "IN" },
            new UserRights { TableName = "[dbo].[QRCodeCategorySet]", Rights = "UP" },
            new UserRights { TableName = "[dbo].[QRCodeCategorySet]", Rights = "DL" },
            new UserRights { TableName = "[dbo].[GEPSTemplateSet]", Rights = "UP" }
        };

        /// <summary>
        /// Права на отсутствующие данные регионам
        /// </summary>
        public static List<UserRights> DeleteRightsForRegion = new List<UserRights>
        {
            new UserRights { TableName = "[dbo].[CarTypeSet]", Rights = "IN" },
            new UserRights { TableName = "[dbo].[CarTypeSet]", Rights = "DL" },
            new UserRights { TableName = "[dbo].[EPGUServiceTypeSet]", Rights = "IN" },
            new UserRights { TableName = "[dbo].[EPGUServiceTypeSet]", Rights = "DL" },
            new UserRights { TableName = "[dbo].[InspectorateSet]", Rights = "IN" },
            new UserRights { TableName = "[dbo].[InspectorateSet]", Rights = "DL" },
            new UserRights { TableName = "[dbo].[GEPSTemplateSet]", Rights = "IN" },
            new UserRights { TableName = "[dbo].[GEPSTemplateSet]", Rights = "DL" }
        };

        /// <summary>
        /// Значение для вставки внутрь строкового литерала SQL
        /// </summary>
        private static string SqlLiteral(object value)
        {
            // Doubles every single quote so the value can sit inside '...' in SQL text, e.g. a'b
            // becomes a''b; a null value gives an empty string because Convert.ToString returns
            // one for null.
            return Convert.ToString(value).Replace("'", "''");
        }

        /// <summary>
        /// Значение для вставки внутрь идентификатора SQL в квадратных скобках
        /// </summary>
        private static string SqlIdentifier(string value)
        {
            // Doubles every closing bracket so the value can sit inside [...] as an identifier,
            // e.g. x]y becomes x]]y; null is treated as an empty string.
            return (value ?? string.Empty).Replace("]", "]]");
        }

        /// <summary>
        /// Получение всех попыток входа
        /// </summary>
        /// <returns></returns>
        public static List<LoginAttempt> GetAllLoginAttemts()
        {
            // Reads the whole table with no filter, so the result grows with every recorded
            // attempt.
            var ret = UnitOfWorkPlatform.AsAdmin().ExecuteQuery<LoginAttempt>(
                "SELECT * FROM dbo.LoginAttemptSet ");

            // Materialises all rows into a list before returning.
            return ret.ToList();
        }

        /// <summary>
        /// Получение последней успешной попытки входа пользователя
        /// </summary>
        /// <param name="login">Логин</param>
        /// <returns></returns>
        public static LoginAttempt GetLastSuccessfulLoginAttempt(string login)
        {
                // A row counts as successful here when its Result is anything other than
                // InvalidLoginOrPassword, so closed or other statuses also match. TOP 1 with ORDER
                // BY CreateAt DESC picks the most recent such row for the login. The column names
                // are passed as format arguments and land inside brackets.
                var result = UnitOfWorkPlatform.AsAdmin().ExecuteQuery<LoginAttempt>(
                            string.Format(
                            "SELECT TOP 1 * FROM [dbo].[LoginAttemptSet] WHERE [Login]='{0}' AND [{1}] <> {2} ORDER BY [{3}] DESC", SqlLiteral(login), "Result", (byte)LoginAttempt.Statuses.InvalidLoginOrPassword, "CreateAt"));
                

                // Returns null when the login has no matching row.
                return result.FirstOrDefault();
        }

        /// <summary>
        /// Same lookup as the one-argument overload, further narrowed to attempts made from the
        /// given PC value.
        /// </summary>
        public static LoginAttempt GetLastSuccessfulLoginAttempt(string login, string pc)
        {
                // Both login and pc go through SqlLiteral because they are placed inside quoted
                // literals in the formatted SQL text.
                var result = UnitOfWorkPlatform.AsAdmin().ExecuteQuery<LoginAttempt>(string.Format(
                            "SELECT TOP 1 * FROM [dbo].[LoginAttemptSet] WHERE [Login]='{0}' AND PC ='{1}' AND [{2}] <> {3} ORDER BY [{4}] DESC", SqlLiteral(login), SqlLiteral(pc), "Result", (byte)LoginAttempt.Statuses.InvalidLoginOrPassword, "CreateAt"));

                // Null when no attempt from that PC matches.
                return result.FirstOrDefault();
        }
        /// <summary>
        /// Добавить попытку входа в систему
        /// </summary>
        /// <param name="loginAttempt">Попытка входа</param>
        public static void AddLoginAttempt(LoginAttempt loginAttempt)
        {
                // Only Login, PC, ip and Result are written; Id and the time columns are not set
                // by this statement. Result is cast to byte, so the enum is stored as its numeric
                // value. The returned list is not used; the call is made for the INSERT's effect.
                var queryReturn = UnitOfWorkPlatform.AsAdmin().ExecuteQuery<LoginAttempt>(
                            "INSERT INTO [dbo].[LoginAttemptSet] ([Login],[PC],[ip],[Result]) " +
                            string.Format("VALUES ('{0}','{1}','{2}',{3})", SqlLiteral(loginAttempt.Login), SqlLiteral(loginAttempt.PC), SqlLiteral(loginAttempt.ip), (byte)loginAttempt.Result)).ToList();
        }

        /// <summary>
        /// Sets WasActiveAt of one LoginAttemptSet row to the database server's current time; the
        /// row is chosen by the Id returned for an earlier attempt.
        /// </summary>
        public static void UpdateCurrentLoginAttempt(long? id)
        {
            
                // ExecuteCommand is used because the UPDATE returns no rows; the Id is formatted
                // directly into the text.
                var queryReturn = UnitOfWorkPlatform.AsAdmin().ExecuteCommand(
                              string.Format("UPDATE [dbo].[LoginAttemptSet] SET [WasActiveAt] = GETDATE() WHERE [Id] = {0}", id));
        }

        /// <summary>
        /// Получить все попытки входа пользователя за указанный период
        /// </summary>
        /// <param name="startDate">Дата начала периода</param>
        /// <param name="endDate">Дата конца периода</param>
        /// <returns></returns>
        public static System.Collections.IList GetLoginAttemtsBetween(DateTime startDate, DateTime endDate)
        {
            // Both bounds are normalised by DateHelper before the query; SQL BETWEEN includes both
            // ends.
            startDate = DateHelper.StartOfDay(startDate);
            // The end bound is normalised the same way, so a single date for start and end queries
            // that one day.
            endDate = DateHelper.EndOfDay(endDate);

            // Dates are passed as separate arguments to the placeholders, not formatted into the
            // text.
            var entities = UnitOfWorkPlatform.AsAdmin().ExecuteQuery<LoginAttempt>(
                "SELECT * FROM [dbo].[LoginAttemptSet] WHERE [CreateAt] BETWEEN {0} AND {1}", startDate, endDate);

            // Returned as a non-generic IList of LoginAttempt objects.
            return entities.ToList();
        }
                
        /// <summary>
        /// Получить все попытки входа пользователя за указанный период с учетом необходимых фильтров, сортировок и пагинации
        /// </summary>
        /// <param name="startDate">Дата начала периода</param>
        /// <param name="endDate">Дата конца периода</param>
        /// <param name="param">Необходимые фильтры, сортировки и пагинация</param>
        /// <param name="count">Количество записей в таблице</param>
        /// <returns></returns>
        public static System.Collections.IList GetLoginAttemtsBetween(DateTime startDate, DateTime endDate, BaseQueryParam param, out int count)
        {
            // Same day-boundary normalisation as the two-argument overload.
            startDate = DateHelper.StartOfDay(startDate);
            // The end bound gets the same DateHelper normalisation as the start.
            endDate = DateHelper.EndOfDay(endDate);

            // Only the date range is applied in SQL. Each row is then wrapped in a
            // LoginAttemptDTO, and the search filters and sort from param are applied to those
            // objects with WhereDynamic and OrderDynamic.
            IEnumerable<LoginAttemptDTO> entities = UnitOfWorkPlatform.AsAdmin().ExecuteQuery<LoginAttempt>
                    ("SELECT * FROM [dbo].[LoginAttemptSet] WHERE [CreateAt] BETWEEN {0} AND {1}", startDate, endDate)
                .Select(x => { return new LoginAttemptDTO(x); })
                .WhereDynamic(param.GetSearchDictionary(), param.GetSearchTypeDictionary()).OrderDynamic(param.sort, param.sortDefault);

            // The count is taken after filtering but before paging, so it gives the total number
            // of matching rows for the pager, not the page size.
            count = entities.Count();
            // Skip runs only when param.start has a value; without it paging starts at the first
            // row.
            entities = param.start.HasValue ? entities.Skip(param.start.Value) : entities;
            // Take runs only when param.limit has a value, e.g. start 20 and limit 10 give rows 21
            // to 30 of the filtered, sorted sequence.
            entities = param.limit.HasValue ? entities.Take(param.limit.Value) : entities;
            // Only the requested page is materialised and returned.
            return entities.ToList();
        }
                
        /// <summary>
        /// Закрытие незавершённой попытки входа пользователя
        /// </summary>
        /// <param name="id">Id попытки входа</param>
        public static void CloseCurrentLoginAttempt(long? id)
        {
                // Like UpdateCurrentLoginAttempt, it sets WasActiveAt to the server's current
                // time, and it also overwrites Result with UserClosed. A row closed this way is no
                // longer InvalidLoginOrPassword, so the last-successful lookups and UserWasActive
                // can still match it.
                var queryReturn = UnitOfWorkPlatform.AsAdmin().ExecuteCommand(
                              string.Format("UPDATE [dbo].[LoginAttemptSet] SET [WasActiveAt] = GETDATE(), [Result] = {0}  WHERE [Id] = {1}", (byte)LoginAttempt.Statuses.UserClosed, id));
        }

        #region Проверка для блокировки

        /// <summary>
        /// Можно попытаться зайти
        /// </summary>
        /// <param name="login">Логин пользователя</param>
        /// <param name="attempts">Количество неуспешных попыток подряд</param>
        /// <returns>Блокировать пользоваиеля</returns>
        public static bool CanAttemptToLogin(string login, int attempts)
        {
            // Counts this login's InvalidLoginOrPassword attempts created within the last five
            // minutes of database server time. All matching rows are fetched and counted on the
            // client.
            var count = UnitOfWorkPlatform.AsAdmin().ExecuteQuery<LoginAttempt>(
                "SELECT * FROM [dbo].[LoginAttemptSet] WHERE [CreateAt] BETWEEN DATEADD(minute, -5, GETDATE()) AND GETDATE() " +
                    string.Format("AND[{0}] = '{1}' AND [{2}] = {3}", "Login", SqlLiteral(login), "Result", (byte)LoginAttempt.Statuses.InvalidLoginOrPassword)).Count();

            // Returns true while the recent failures do not exceed the allowed number, e.g.
            // attempts 3 allows counts 0 to 3 and refuses 4 or more.
            return attempts >= count;
        }

        /// <summary>
        /// Проверка активности пользователя
        /// </summary>
        /// <param name="login">Логин пользователя</param>
        /// <param name="period">Период в днях для проверки активности</param>
        /// <returns>Проверка успешна</returns>
        public static bool UserWasActive(string login, int period)
        {
            // Looks back period days from the server's current time for any attempt by the login
            // whose Result is not InvalidLoginOrPassword; period is formatted straight into the
            // DATEADD call.
            var entity = UnitOfWorkPlatform.AsAdmin().ExecuteQuery<LoginAttempt>(
                    string.Format("SELECT TOP 1 * FROM [dbo].[LoginAttemptSet] WHERE [{0}] BETWEEN DATEADD(day, -{1}, GETDATE()) AND GETDATE() ", "CreateAt", period) +
                    string.Format("AND[{0}] = '{1}' AND [{2}] <> {3}", "Login", SqlLiteral(login), "Result", (byte)LoginAttempt.Statuses.InvalidLoginOrPassword)).FirstOrDefault();

            // True when at least one such attempt exists within the window.
            return entity != null;
        }

        /// <summary>
        /// Проверка существования пароля
        /// </summary>
        /// <param name="login"></param>
        /// <param name="newPassword"></param>
        /// <returns>Проверка успешна</returns>
        public static bool CheckNewPasswordExisted(string login, string newPassword)
        {
            // Reads the five most recent password-change rows for the login and reports true if
            // any stored Hash equals the string form of newPassword.GetHashCode(). The value has
            // to be produced the same way as in PasswordChanged and UserNeedsToChangePassword for
            // a match. With no rows, Any returns false without evaluating newPassword.
            return UnitOfWorkPlatform.AsAdmin().ExecuteQuery<PasswordChange>(
                    "SELECT TOP 5 * FROM dbo.PasswordChangeSet WHERE [Login]='" + SqlLiteral(login) + "'  ORDER BY [CreateAt] DESC").ToList()
                .Any(x => x.Hash == newPassword.GetHashCode().ToString());
        }

        /// <summary>
        /// Проверка периода за который должен был смениться пароль
        /// </summary>
        /// <param name="login"></param>
        /// <param name="password"></param>
        /// <param name="period"></param>
        /// <returns></returns>
        public static bool UserNeedsToChangePassword(string login, string password, int period, int remindPeriod, out int daysLeft)
        {
            // Subtracting CreateAt from GETDATE() in SQL Server yields a datetime counted from
            // 1900-01-01, taken from the most recent change for the login.
            var dateSpan = UnitOfWorkPlatform.AsAdmin().ExecuteQuery<DateTime>(
                    "SELECT TOP 1 GETDATE()-[CreateAt] FROM [dbo].[PasswordChangeSet]  WHERE [Login] = '" + SqlLiteral(login) + "' ORDER BY [CreateAt] DESC");

            // No password-change history exists for this login yet.
            if (dateSpan.Count() == 0)
            {
                // Seeds the history with the current password's hash, so the next call has a
                // starting point.
                PasswordChanged(new PasswordChange() { Login = login, Hash = password.GetHashCode().ToString() });
                // With no history the password is treated as fresh, so there is nothing to remind
                // about.
                daysLeft = 0;
                // A newly seeded history never requires a change on this call.
                return false;
            }


            // Turns the 1900-based datetime into a number of days: its DayOfYear plus 365 for each
            // year past 1900. For example, 1900-02-01 gives 32 and 1901-01-05 gives 370.
            var span = dateSpan.FirstOrDefault().DayOfYear + (dateSpan.FirstOrDefault().Year - 1900) * 365;

            // The password is older than the allowed period.
            if (period < span)
            {
                // -1 marks an expired password, as opposed to a number of days still left.
                daysLeft = -1;
                // Expired passwords always require a change.
                return true;
            }
            // Inside the reminder window, e.g. period 90, remindPeriod 7 and span 85 give 5, which
            // is at most 7; span 80 gives 10 and falls through.
            if (period - span <= remindPeriod)
            {
                // Days remaining before expiry, between 0 and remindPeriod; span equal to period
                // gives 0 here.
                daysLeft = period - span;
                // Callers must check the return value, because daysLeft 0 is also returned when no
                // change is needed.
                return true;
            }
            // Outside the reminder window, so no days are reported.
            daysLeft = 0;
            // The password is neither expired nor close enough to expiry for a reminder.
            return false;
        }

        /// <summary>
        /// Регистрация смены пароля
        /// </summary>
        /// <param name="passwordChange"></param>
        public static void PasswordChanged(PasswordChange passwordChange)
        {
            // Appends a history row with the given Hash stored as is; CreateAt is not set here,
            // yet the expiry and reuse checks order by it. The list produced by ToList is
            // discarded.
            UnitOfWorkPlatform.AsAdmin().ExecuteQuery<PasswordChange>(
                        "INSERT INTO [dbo].[PasswordChangeSet] ([Login], [Hash]) VALUES ('" + SqlLiteral(passwordChange.Login) + "', " + "'" + SqlLiteral(passwordChange.Hash) + "')").ToList();
        }
        #endregion

        #region Интерфейс видимости элементов форм

        /// <summary>
        /// Returns the form elements the database function reports for this login and form name.
        /// </summary>
        public static List<ControlVisibility> GetControlsVisibility(string login, string formName)
        {
            // Both values are passed as separate placeholder arguments to fnGetUserControlsToShow.
            var controlsVisibility = UnitOfWorkPlatform.AsAdmin().ExecuteQuery<ControlVisibility>
                ("SELECT * FROM [dbo].fnGetUserControlsToShow({0}, {1})", login, formName).ToList();

            // Strips carriage returns and line feeds from each ElementName so names can be
            // compared with control names; every ElementName must be non-null or this line throws.
            controlsVisibility.ForEach(x => x.ElementName = x.ElementName.Replace("\r", "").Replace("\n", ""));

            // Returns the same list whose items were just cleaned in place.
            return controlsVisibility;
        }

        #endregion

        #region Проверка привелегий
        /// <summary>
        /// Проверка привелегий
        /// </summary>
        /// <param name="login"></param>
        /// <param name="tablename"></param>
        /// <param name="right"></param>
        /// <returns></returns>
        public static bool UserHasRights(string login, string tablename, string right)
        {
            // Counts rows from fnGetUserRights matching both the table name and the right code,
            // e.g. "[dbo].[CityDistrictSet]" and "UP". FirstOrDefault gives 0 when no row comes
            // back, so the method then returns false.
            return UnitOfWorkPlatform.AsAdmin().ExecuteQuery<int>("SELECT COUNT(*) FROM dbo.fnGetUserRights({0}) WHERE TableName={1} AND Rights = {2}", login, tablename, right).FirstOrDefault() > 0;
        }
        #endregion


        /// <summary>
        /// Смена пароля пользователя
        /// </summary>
        /// <param name="login">Логин</param>
        /// <param name="oldPassword">Старый пароль</param>
        /// <param name="password">Пароль</param>
        public static void ChangePassword(string login, string oldPassword, string password)
        {
                // Changes a SQL Server login's password, not an application table value. The login
                // goes into a bracketed identifier escaped by SqlIdentifier, and both passwords
                // become quoted literals escaped by SqlLiteral. The statement runs on the admin
                // connection.
                UnitOfWorkPlatform.AsAdmin().ExecuteCommand(string.Format("ALTER LOGIN [{0}] WITH PASSWORD = '{1}' OLD_PASSWORD = '{2}'", SqlIdentifier(login), SqlLiteral(password), SqlLiteral(oldPassword)));

        }

        /// <summary>
        /// Смена пароля пользователя
        /// </summary>
        /// <param name="login">Логин</param>
        /// <param name="password">Пароль</param>
        public static void ChangePassword(string login, string password)
        {
            // Unlike the three-argument overload, this writes the password as given into the
            // Password column of InspectorSet for the matching LOGIN and does not alter any server
            // login.
            UnitOfWorkPlatform.AsAdmin().ExecuteCommand("UPDATE [dbo].[InspectorSet] SET [Password] = '" + SqlLiteral(password) + "' WHERE [LOGIN] = '" + SqlLiteral(login) + "'");

        }

        /// <summary>
        /// Каталог для хранения локальных данных
        /// </summary>
        /// <returns></returns>
        public static string GetAppDataFolder()
        {

            // Builds the path under the current user's local application data folder with a fixed
            // subfolder name, joined with a Windows backslash separator.
            var processDataFolder = Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData) + @"\Гостехнадзор Эксперт";
            // The folder is created only on the first call that finds it missing.
            if (!Directory.Exists(processDataFolder))
            {
                // Creates the folder and any missing parent folders.
                Directory.CreateDirectory(processDataFolder);
            }

            // Returns the full path whether or not it had to be created.
            return processDataFolder;
        }


        #region Бронь номера

        /// <summary>
        /// Является ли пользователь бронировщиком
        /// </summary>
        /// <param name="login">Логин</param>
        /// <returns></returns>
        public static bool IsBooker(string login)
        {
            // CASE WHEN EXISTS cast to bit always yields exactly one row holding 0 or 1; the role
            // id 20 is fixed in the query, and the login is a separate placeholder argument.
            bool? q = UnitOfWorkPlatform.AsAdmin().ExecuteQuery<bool>("Select CAST((CASE WHEN Exists(select * from vwInspectorRole where [Login]={0} AND Role_Id = 20) THEN 1 ELSE 0 END) as bit)", login).FirstOrDefault();

            // False when the query yields no row or a 0 bit.
            return q.HasValue && q.Value;
        }
        #endregion
    }
}
