/*
 * Queries links between operations and special documents. It can select by operation with
 * eager-loaded document data, or by region and inspectorate codes with a type filter. It also
 * deletes the link for one document.
 */
using IS.DaldeNia.Platform.Core.Data;
using IS.DaldeNia.Platform.DAL.Common.DAL.SpecialDocument.Interface;
using System.Collections.Generic;
using System.Linq;
using System.Data.Entity;
using IS.DaldeNia.Platform.Core.Data.Enum;

namespace IS.DaldeNia.Platform.DAL.Common {
	/// <summary>
	/// DAO для таблицы OperationSpecialDocument
	/// </summary>
	public class OperationSpecialDocumentPlatformDAO : AbstractDAO<OperationSpecialDocument>, IOperationSpecialDocumentDAO {
		public OperationSpecialDocumentPlatformDAO(UnitOfWorkBase context) : base(context) { }

		public List<OperationSpecialDocument> Load(long operation_Id) {
			return DbSet.Where(x => x.Operation.Id == operation_Id).Include(x => x.SpecialDocument.SpecialDocumentBlock).ToList();
		}

		public void DeleteBySpecialDocumentId(long specialDocument_Id) {
			// Single throws unless exactly one link refers to the document. That row is then
			// deleted by its own Id.
			Delete(DbSet.Single(x => x.SpecialDocument.Id == specialDocument_Id).Id);
		}

		public List<OperationSpecialDocument> GetAll(int codeRegion, int codeInspectorate, List<long> specialDocumentTypeList) {

			// Copied to long? because SpecialDocumentType_Id is nullable and List<long>.Contains
			// cannot take a long?. An empty list matches nothing, and a null list throws at
			// ForEach.
			List<long?> nullableSpecialDocumentTypeList = new List<long?>();
			specialDocumentTypeList.ForEach(x => nullableSpecialDocumentTypeList.Add(x));

			// Both codes are read from the inspector on the block's receipt invoice waybill, and
			// both must match.
			return DbSet.Where(x => nullableSpecialDocumentTypeList.Contains(x.SpecialDocument.SpecialDocumentBlock.Subtype.SpecialDocumentType_Id) 
				&& x.SpecialDocument.SpecialDocumentBlock.ReceiptInvoiceWaybill.Inspector.Inspectorate.Code == codeInspectorate
				&& x.SpecialDocument.SpecialDocumentBlock.ReceiptInvoiceWaybill.Inspector.Inspectorate.RegionCode == codeRegion).ToList();
		}

		public List<OperationSpecialDocument> GetByOperationId(long operationId) {
			return DbSetView.Where(x => x.Operation_Id == operationId)
				.Include(x => x.SpecialDocument)
				.Include(x => x.SpecialDocumentType)
				.Include(x => x.SpecialDocument.SpecialDocumentBlock.Subtype)
				.ToList();
		}
	}
}
