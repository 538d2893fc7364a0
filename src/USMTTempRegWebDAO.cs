/*
 * Configures the generic USMT web DAO for federal temporary-registration report rows. Each row
 * joins OperationSet_TempRegistrationOperation on the row Id with its first digit removed, so 4987
 * gives 987. The join supplies CarTimestamp and TempRegistrationOperation_Id, which are null when
 * no operation matches. GetJoin uses alias c and GetJOINForSelect alias t, so the two must be
 * changed together.
 */
using IS.DaldeNia.Platform.Core.Data;
using IS.DaldeNia.Platform.DAL.Common.USMT;
using IS.DaldeNia.Platform.DAL.Common.USMT.Web;

namespace IS.DaldeNia.Platform.DAL.Common
{
    public class USMTTempRegWebDAO : AbstractUSMTWebDAO<USMTTempRegView, USMTTempRegDAO>
    {
        public USMTTempRegWebDAO(UnitOfWorkBase uow) : base(uow)
        {  }

        public override string GetTableName { get { return "USMTReportFederalTempRegSet"; } }

        /// <summary>
        /// CarTimestamp refers to the alias defined in GetTimespampFiled.
        /// </summary>
        public override string GetCountFields
        {
            get
            {
                return @"Id,CarTimestamp,ConfirmStatus";
            }
        }
        public override string GetJoin
        {
            get
            {
                return " LEFT JOIN OperationSet_TempRegistrationOperation car ON car.Id = CONVERT(bigint, SUBSTRING(CONVERT(varchar, c.Id), 2, LEN(CONVERT(varchar, c.Id))-1))";
            }
        }

        public override string GetTimespampFiled
        {
            get { return "CONVERT(bigint, car.UpdateTimestamp) AS CarTimestamp, car.Id AS TempRegistrationOperation_Id"; }
        }

        public override string GetSendFiled
        {
            get
            {
                return @"car.Id as TempRegistrationOperation_Id";
            }
        }

        public override string GetJOINForSelect
        {
            get
            {
                return "LEFT JOIN OperationSet_TempRegistrationOperation car ON car.Id = CONVERT(bigint, SUBSTRING(CONVERT(varchar, t.Id), 2, LEN(CONVERT(varchar, t.Id))-1))";
            }
        }
    }
}
