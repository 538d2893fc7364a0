/*
 * Reads inspectors by license: either every assigned license string, duplicates kept, or the first
 * inspector holding a given license, null when none does.
 */
using IS.DaldeNia.Platform.Core.Data;
using System.Collections.Generic;
using System.Linq;

namespace IS.DaldeNia.Platform.DAL.Common {
	public class InspectorWebDAO : InspectorDAO {

		public InspectorWebDAO(UnitOfWorkBase context) : base(context) { }

		public List<string> GetIssuedLicenses() {
			return DbSet.Where(x => x.License != null).Select(x => x.License).ToList();

		}
		public Inspector GetByLicense(string license) {
			return DbSet.Where(x => x.License == license).FirstOrDefault();
		}
	}
}
