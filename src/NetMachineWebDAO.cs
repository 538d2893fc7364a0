/*
 * Checks that a workstation is registered for an inspectorate and network number. On success it
 * stamps the check time, the current inspector and a fresh session GUID. It also deletes
 * registrations in bulk.
 */
using IS.DaldeNia.Platform.Core.Data;
using IS.DaldeNia.Platform.Common.Exceptions;
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Data.Entity;

namespace IS.DaldeNia.Platform.DAL.Common
{
    public class NetMachineWebDAO : NetMachineDAO {

		public NetMachineWebDAO(UnitOfWorkBase context) : base(context) { }

        public void CheckMachineName(int netNumber, long inspectorate_Id, string SessionId) {

            // The SessionId argument is matched against MachineName. The error message names the
            // process's own Environment.MachineName instead.
            NetMachine machine = DbSet
                .FirstOrDefault(x => x.MachineName == SessionId && x.NetNumber == netNumber &&
                                x.Inspectorate_Id == inspectorate_Id);
            if (machine == null)
            {
                throw new CheckFailedException($"Компьютер {System.Environment.MachineName} не зарегистрирован в базе.");
            }
            else {
				//Сохранить время регистрации
				try
                {
                    machine.CheckDate = DateTime.Now;
					machine.Inspector_Id = Current.Inspector_Id;
					machine.SessionId = Guid.NewGuid();
                    _unitOfWork._context.Entry(machine).State = EntityState.Modified;
					_unitOfWork.SaveChanges();
                }
				catch { }
            }


        }
	
		public void Delete(long inspectorate_Id, int netNummer) {
			// Each matching row is deleted and committed on its own; when nothing matches, nothing
			// happens.
			List<NetMachine> machines = DbSet.Where(x => x.Inspectorate_Id == inspectorate_Id && x.NetNumber == netNummer).ToList();
			int cnt = machines.Count();
			for (int i = 0; i < cnt; i++) {
				DeleteAndCommit(machines[i]);
			}
		}

	}
}
