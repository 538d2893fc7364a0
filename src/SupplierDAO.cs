/*
 * Supplier data access limited to the operations inherited from AbstractDAO.
 */
using IS.DaldeNia.Platform.Core.Data;

namespace IS.DaldeNia.Platform.DAL.Common
{
	public class SupplierDAO : AbstractDAO<Supplier>
	{
		public SupplierDAO(UnitOfWorkBase context) : base(context) { }
	}
}
