/*
 * Reads the unload log view vwUSMTUnload by creation date and optional Id fragment, and AddUnload
 * records one new unload with the per-table record counts.
 */
using IS.DaldeNia.Platform.Common;
using IS.DaldeNia.Platform.Core.Data;
using System;
using System.Collections.Generic;
using System.Linq;

namespace IS.DaldeNia.Platform.DAL.Common
{
    public class USMTUnloadingDAO : AbstractDAO<USMTUnloadingView>
    {
        public USMTUnloadingDAO(UnitOfWorkBase context)
            : base(context)
        {
        }

        public List<USMTUnloadingView> GetAll(DateTime? startDate, DateTime? endDate, string Record_Id)
        {
            // '8' becomes '%8%'; blank input leaves the LIKE clause out.
            var recordId = !string.IsNullOrWhiteSpace(Record_Id) ? "%" + Record_Id + "%" : "";
            var start = DateHelper.StartOfDay(startDate);
            var end = DateHelper.EndOfDay(endDate);
            // A NULL bound is replaced by the row's own CreationDate, so that side of the range
            // always holds.
            return _unitOfWork.ExecuteQuery<USMTUnloadingView>(
                @"select * from vwUSMTUnload WHERE CreationDate BETWEEN ISNULL({0}, CreationDate) AND ISNULL({1}, CreationDate) " +
                    (!string.IsNullOrWhiteSpace(recordId) ? "AND CAST(Id AS nvarchar) LIKE {2}" : ""), start, end, recordId)
                    .ToList();
        }

        /// <summary>
        /// Parameters list the temporary-certificate count before the special-product count; the
        /// assignments below map each to its own column, so callers must follow the parameter
        /// order.
        /// </summary>
        public void AddUnload(int numberAdmViolation, int numberCar, int numberCertificate, int numberCertificateTemp, int numberSpecialProduct, int numberTempReg)
        {
            USMTUnload item = _unitOfWork.DbSet<USMTUnload>().Create();
            // CreationDate is local time from DateTime.Now, and the row is saved at once.
            item.CreationDate = DateTime.Now;
            item.Inspector_Id = Current.Inspector_Id;
            item.NumberFederalAdministrativeViolation = numberAdmViolation;
            item.NumberFederalCarSet = numberCar;
            item.NumberFederalCertificate = numberCertificate;
            item.NumberFederalSpecialDocument = numberSpecialProduct;
            item.NumberFederalTempCertificate = numberCertificateTemp;
            item.NumberFederalTempReg = numberTempReg;

            _unitOfWork.DbSet<USMTUnload>().Add(item);
            _unitOfWork.SaveChanges();
        }
    }
}
