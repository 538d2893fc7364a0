/*
 * Configures the generic USMT web DAO for federal certificate report rows by supplying the SQL
 * fragments that its base class assembles. These are the table name, the joins to the permanent
 * and temporary certificate functions, the extra timestamp, person and operation columns, and the
 * list of counted fields. Each join finds the source record by dropping the first digit of the
 * report row Id, so Id 512345 gives 12345. ISNULL prefers the permanent certificate's values over
 * the temporary one's.
 */
using IS.DaldeNia.Platform.Core.Data;
using IS.DaldeNia.Platform.DAL.Common.USMT;
using IS.DaldeNia.Platform.DAL.Common.USMT.Web;

namespace IS.DaldeNia.Platform.DAL.Common
{
    public class USMTCertificateWebDAO : AbstractUSMTWebDAO<USMTCertificateView, USMTCertificateDAO>
    {
        public USMTCertificateWebDAO(UnitOfWorkBase uow) : base(uow)
        {  }

        public override string GetTableName { get { return "USMTReportFederalCertificateSet"; } }

        /// <summary>
        /// These joins refer to the report table as alias c. GetJOINForSelect holds the same joins
        /// over alias t, so the two must be changed together.
        /// </summary>
        public override string GetJoin
        {
            get
            {
                return @"  LEFT JOIN dbo.fnUSMTReportFederalCertificate(null, null) t2 ON t2.Id = CONVERT(bigint, SUBSTRING(CONVERT(varchar, c.Id), 2, LEN(CONVERT(varchar, c.Id)) - 1))
                                                                     LEFT JOIN dbo.fnUSMTReportFederalTempCertificate(null, null) t3 ON t3.Id = CONVERT(bigint, SUBSTRING(CONVERT(varchar, c.Id), 2, LEN(CONVERT(varchar, c.Id)) - 1))";
            }
        }

        public override string GetJOINForSelect
        {
            get
            {
                return @"  LEFT JOIN dbo.fnUSMTReportFederalCertificate(null, null) t2 ON t2.Id = CONVERT(bigint, SUBSTRING(CONVERT(varchar, t.Id), 2, LEN(CONVERT(varchar, t.Id)) - 1))
                                                                     LEFT JOIN dbo.fnUSMTReportFederalTempCertificate(null, null) t3 ON t3.Id = CONVERT(bigint, SUBSTRING(CONVERT(varchar, t.Id), 2, LEN(CONVERT(varchar, t.Id)) - 1))";
            }
        }
        

        /// <summary>
        /// Operation_Id and the timestamp come from whichever certificate matched, so they are null
        /// when neither function returns the stripped Id. PersonNumber is the stripped Id itself.
        /// </summary>
        public override string GetTimespampFiled
        { 
            get { return @" CONVERT(bigint, ISNULL(t2.UpdateTimestamp, t3.UpdateTimestamp)) AS CertificateTimestamp, CONVERT(bigint, SUBSTRING(CONVERT(varchar, c.Id), 2, LEN(CONVERT(varchar, c.Id))-1)) AS PersonNumber, ISNULL(t2.Person_Id, t3.Person_Id) AS Operation_Id "; }
        }

        /// <summary>
        /// CertificateTimestamp here refers to the alias defined in GetTimespampFiled; renaming one
        /// requires renaming the other.
        /// </summary>
        public override string GetCountFields
        {
            get
            {
                return @"Id,CertificateTimestamp,ConfirmStatus";
            }
        }

        /// <summary>
        /// Sends the same person-based Operation_Id that GetTimespampFiled selects.
        /// </summary>
        public override string GetSendFiled
        {
            get
            {
                return @" ISNULL(t2.Person_Id, t3.Person_Id) AS Operation_Id ";
            }
        }
    }
}
