using IS.DaldeNia.Platform.Core.Data;

namespace IS.DaldeNia.Platform.DAL.Common {
	/// <summary>
	/// DAO для таблицы SpecialDocumentType
	/// </summary>
	public class SpecialDocumentTypePlatformDAO : AbstractDAO<SpecialDocumentType> {
		/// <summary>
		/// All access goes through the inherited AbstractDAO members.
		/// </summary>
		public SpecialDocumentTypePlatformDAO(UnitOfWorkBase context) : base(context) { }
	}
}
