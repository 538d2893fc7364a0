/*
 * Reads RecordsToDelete entities through the base DbSet: each GetAllRecords method loads into one
 * list the rows whose flag for one report kind is true, and GetByNumDoc looks up a single row by
 * its Numdoc.
 */
using IS.DaldeNia.Platform.Core.Data;
using System.Collections.Generic;
using System.Data.SqlClient;
using System.Linq;

namespace IS.DaldeNia.Platform.DAL.Common
{
    public class USMTRecordsToDeleteDAO : AbstractDAO<RecordsToDelete>
    {
        public USMTRecordsToDeleteDAO(UnitOfWorkBase context)
                : base(context)
        {
        }

        public List<RecordsToDelete> GetAllRecordsAdmViolation()
        {
            return DbSet.Where(x => x.IsAdmViolation == true).ToList();
        }
        public List<RecordsToDelete> GetAllRecordsCar()
        {
            return DbSet.Where(x => x.IsCar == true).ToList();
        }
        public List<RecordsToDelete> GetAllRecordsCertificate()
        {
            return DbSet.Where(x => x.IsCertificate == true).ToList();
        }      
        public List<RecordsToDelete> GetAllRecordsCertificateTemp()
        {
            return DbSet.Where(x => x.IsCertificateTemp == true).ToList();
        }       
        public List<RecordsToDelete> GetAllRecordsSpecialProduct()
        {
            // The special-product list is selected by the IsSpecialDocument flag.
            return DbSet.Where(x => x.IsSpecialDocument == true).ToList();
        }       
        public List<RecordsToDelete> GetAllRecordsTempReg()
        {
            return DbSet.Where(x => x.IsTempRegistration == true).ToList();
        }
        
        public RecordsToDelete GetByNumDoc(long numdoc)
        {
            // Returns the first row with that Numdoc, or null when none matches; if several match,
            // which one comes first is not fixed because no order is applied.
            return this.DbSet.Where(x => x.Numdoc == numdoc).FirstOrDefault();
        }
    }
}
