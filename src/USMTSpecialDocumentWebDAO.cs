/*
 * Configures the generic USMT web DAO for federal special-document report rows by supplying its
 * table name and SQL fragments. Each report row joins SpecialDocumentSet on the row Id with its
 * first digit removed, so 7123 gives 123. The join supplies the update timestamp and
 * SpecialDocumentSet_Id. GetJoin uses alias c and GetJOINForSelect alias t, so the two must be
 * changed together. SpecialDocumentSet_Id is null when no source row matches.
 */
using IS.DaldeNia.Platform.Core.Data;
using IS.DaldeNia.Platform.DAL.Common.USMT;
using IS.DaldeNia.Platform.DAL.Common.USMT.Web;

namespace IS.DaldeNia.Platform.DAL.Common
{
    public class USMTSpecialDocumentWebDAO : AbstractUSMTWebDAO<USMTSpecialDocumentView, USMTSpecialDocumentDAO>
    {
        public USMTSpecialDocumentWebDAO(UnitOfWorkBase uow) : base(uow)
        {  }

        public override string GetTableName { get { return "USMTReportFederalSpecialDocumentSet"; } }

        /// <summary>
        /// SpecialDocumentTimestamp refers to the alias defined in GetTimespampFiled.
        /// </summary>
        public override string GetCountFields
        {
            get
            {
                return @"Id,SpecialDocumentTimestamp,ConfirmStatus";
            }
        }
        public override string GetJoin
        {
            get
            {
                return "   LEFT JOIN SpecialDocumentSet ss ON ss.Id = CONVERT(bigint, SUBSTRING(CONVERT(varchar, c.Id), 2, LEN(CONVERT(varchar, c.Id))-1))";
            }
        }

        public override string GetTimespampFiled
        {
            get { return "CONVERT(bigint, ss.UpdateTimestamp) AS SpecialDocumentTimestamp, ss.Id AS SpecialDocumentSet_Id"; }
        }

        public override string GetSendFiled
        {
            get
            {
                return @" ss.Id AS SpecialDocumentSet_Id";
            }
        }

        public override string GetJOINForSelect
        {
            get
            {
                return "   LEFT JOIN SpecialDocumentSet ss ON ss.Id = CONVERT(bigint, SUBSTRING(CONVERT(varchar, t.Id), 2, LEN(CONVERT(varchar, t.Id))-1))";
            }
        }
    }
}
