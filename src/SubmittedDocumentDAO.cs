/*
 * Fetches the submitted documents of one operation. Load pulls them into the context without
 * returning them, while Get returns them as a list.
 */
using IS.DaldeNia.Platform.Core.Data;
using System.Collections.Generic;
using System.Data.Entity;
using System.Linq;

namespace IS.DaldeNia.Platform.DAL.Common {
	public class SubmittedDocumentDAO : AbstractDAO<SubmittedDocument> {
		public SubmittedDocumentDAO(UnitOfWorkBase context) : base(context) { }

		public void Load(long operation_Id) {
			DbSet.Where(x => x.Operation.Id == operation_Id).Load();
		}

		public List<SubmittedDocument> Get(long operation_Id) {
			return DbSet.Where(x => x.Operation.Id == operation_Id).ToList();
		}
	}
}
