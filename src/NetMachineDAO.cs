/*
 * Registers and queries network-machine records, using the inherited DbSet and the unit of work
 * passed to the constructor. Records are keyed by computer name, network number and inspectorate.
 * CheckMachineName verifies the current computer's record, or creates it when allowed. It then
 * stamps the record with the check time, an inspector and a fresh session Guid, which GetSessionId
 * later reads back. NumberExists and GetId are read-only lookups, and Delete removes matching rows
 * one at a time.
 */
using System;
using System.Linq;
using IS.DaldeNia.Platform.Common.Exceptions;
using IS.DaldeNia.Platform.Core.Data;

namespace IS.DaldeNia.Platform.DAL.Common
{
    /// <summary>
    /// Действия с сетевыми машинами
    /// </summary>
    public class NetMachineDAO : AbstractDAO<NetMachine>
    {
        #region Конструктор
        public NetMachineDAO(UnitOfWorkBase context)
            : base(context)
        {
        }
        #endregion

        /// <summary>
        /// Проверка сетевого номера на уникальность
        /// </summary>
        public void CheckMachineName(int netNumber, long inspectorate_Id, bool isAllowAdd = false, long inspector_id = 0)
        {
            bool isNewMachine = false;
            // Matching uses the name of the computer the code runs on, not a parameter, so only
            // the current machine is checked or registered.
            NetMachine NetRecord = DbSet.FirstOrDefault(x => x.MachineName == Environment.MachineName && x.NetNumber == netNumber && x.Inspectorate_Id == inspectorate_Id);
            if (NetRecord == null)
            {
                if (isAllowAdd)
                {
                    // The new entity is not added to DbSet here; the explicit Added state set
                    // below is what marks it for insertion.
                    NetRecord = new NetMachine { MachineName = Environment.MachineName, NetNumber = netNumber, Inspectorate_Id = inspectorate_Id };
                    isNewMachine = true;
                }
                else
                    throw new CheckFailedException(string.Format("Компьютер {0} не зарегистрирован в базе.", Environment.MachineName));
            }

            try
            {
                NetRecord.CheckDate = DateTime.Now;              
                // An inspector_id of 0 means none was given: 0 stores Current.Inspector_Id, while
                // 42 stores 42.
                NetRecord.Inspector_Id = inspector_id == 0 ? Current.Inspector_Id : inspector_id;
                // Each check that reaches this line issues a new Guid, replacing the one
                // GetSessionId would have returned before.
                NetRecord.SessionId = Guid.NewGuid();
                if (isNewMachine)
                    _unitOfWork._context.Entry(NetRecord).State = System.Data.Entity.EntityState.Added;
                else
                    _unitOfWork._context.Entry(NetRecord).State = System.Data.Entity.EntityState.Modified;
                _unitOfWork.SaveChanges();
            }
            catch
            {

            }
        }

        /// <summary>
        /// Finds any machine holding this network number in the inspectorate, whatever its computer
        /// name, and returns that machine's name, or null when the number is free.
        /// </summary>
        public string NumberExists(int netNumber, long inspectorate_Id)
        {
            NetMachine NetRecord = DbSet.FirstOrDefault(x => x.NetNumber == netNumber && x.Inspectorate_Id == inspectorate_Id);
            if (NetRecord != null)
                return NetRecord.MachineName;
            return null;
        }

        public void Delete(string machineName, long inspectorate_Id, int netNummer)
        {
            // Rows are loaded into a list first, so DeleteAndCommit is called once per row over a
            // fixed set.
            var query = DbSet.Where(x => x.MachineName == machineName && x.Inspectorate_Id == inspectorate_Id && x.NetNumber == netNummer).ToList();
            var length = query.Count();
            for (var i = 0; i < length; i++)
                DeleteAndCommit(query[i]);
        }

        public Guid? GetSessionId(long? netMachineId)
        {
            var netmachine = DbSet.FirstOrDefault(x => x.Id == netMachineId);
            return netmachine != null ? netmachine.SessionId : (Guid?)null;
        }

        public long? GetId(string machineName, int netNumber, long inspector_Id)
        {
            // Unlike the other lookups, this one filters by inspector rather than by inspectorate.
            var machine = DbSet.FirstOrDefault(x => x.MachineName == machineName && x.NetNumber == netNumber && x.Inspector_Id == inspector_Id);
            return machine != null ? machine.Id : (long?) null;
        }
    }
}
