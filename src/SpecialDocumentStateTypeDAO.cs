/*
 * Data access for SpecialDocumentStateType rows, using only the generic operations inherited from
 * AbstractDAO and exposed through ISpecialDocumentStateTypeDAO.
 */
using IS.DaldeNia.Platform.DAL.Common.DAL.SpecialDocument.Interface;
using IS.DaldeNia.Platform.Core.Data;

namespace IS.DaldeNia.Platform.DAL.Common {
	/// <summary>
	/// Dao для таблицы SpecialDocumentStateType
	/// </summary>
	public class SpecialDocumentStateTypeDAO : AbstractDAO<SpecialDocumentStateType>, ISpecialDocumentStateTypeDAO {
		public SpecialDocumentStateTypeDAO(UnitOfWorkBase context) : base(context) { }
		
	}
}
