/*
 * Overrides the AbstractUSMTWebDAO properties with SQL text for the federal
 * administrative-violation report table USMTReportFederalAdministrativeViolationSet, tying each
 * report row to its OperationSet_AdministrativeViolation row. Both joins drop the first character
 * of the report Id and compare the rest as a bigint: Id 712345 gives '712345', then '12345', then
 * 12345.
 */
using IS.DaldeNia.Platform.Core.Data;
using IS.DaldeNia.Platform.DAL.Common.USMT.Web;

namespace IS.DaldeNia.Platform.DAL.Common
{
    public class USMTAdministrativeViolationWebDAO : AbstractUSMTWebDAO<USMTAdministrativeViolationView, USMTAdministrativeViolationDAO>
    {
        public USMTAdministrativeViolationWebDAO(UnitOfWorkBase uow)
            : base(uow)
        {
        }

        public override string GetTableName
        {
            get { return "USMTReportFederalAdministrativeViolationSet"; }
        }

        public override string GetCountFields
        {
            get
            {
                // ViolationTimestamp is the alias GetTimespampFiled gives to the operation's
                // UpdateTimestamp.
                return @"Id,ViolationTimestamp,ConfirmStatus";
            }
        }

        public override string GetJoin
        {
            get
            {
                return @"    LEFT JOIN OperationSet_AdministrativeViolation oa ON oa.Id = CONVERT(bigint, SUBSTRING(CONVERT(varchar, c.Id), 2, LEN(CONVERT(varchar, c.Id))-1))";
            }
        }
        public override string GetTimespampFiled
        {
            get
            {
                return @"CONVERT(bigint, oa.UpdateTimestamp) AS ViolationTimestamp, oa.Id AS AdministrativeViolation_Id";
            }
        }
        public override string GetSendFiled
        {
            get
            {
                return @" oa.Id AS AdministrativeViolation_Id";
            }
        }

        /// <summary>
        /// Same join as GetJoin, but for queries where the report table is aliased t instead of c.
        /// </summary>
        public override string GetJOINForSelect
        {
            get
            {
                return @"   LEFT JOIN OperationSet_AdministrativeViolation oa ON oa.Id = CONVERT(bigint, SUBSTRING(CONVERT(varchar, t.Id), 2, LEN(CONVERT(varchar, t.Id))-1))";
            }
        }
    }
}
