/*
 * Overrides the AbstractUSMTWebDAO properties with SQL text for the federal car report table,
 * joining each report row to CarSet by car Number rather than by Id.
 */
using IS.DaldeNia.Platform.Core.Data;
using IS.DaldeNia.Platform.DAL.Common.USMT.Web;

namespace IS.DaldeNia.Platform.DAL.Common
{
    public class USMTCarWebDAO : AbstractUSMTWebDAO<USMTCarView, USMTCarDAO>
    {
        public USMTCarWebDAO(UnitOfWorkBase uow)
            : base(uow)
        {
        }
        public override string GetTableName
        {
            get { return "USMTReportFederalCarSet"; }
        }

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
                // Drops the first character of the report Id and matches the rest, as a bigint,
                // against CarSet.Number.
                return @"LEFT JOIN CarSet car ON car.Number = CONVERT(bigint, SUBSTRING(CONVERT(varchar, c.Id), 2, LEN(CONVERT(varchar, c.Id))-1))";
            }
        }
        public override string GetTimespampFiled
        {
            get
            {
                return @"CONVERT(bigint, car.UpdateTimestamp) AS CarTimestamp";
            }
        }
        public override string GetSendFiled
        {
            get
            {
                // Reads Car_Id from the report row aliased t, not from the joined car.
                return @"t.Car_Id";
            }
        }

    }
}
