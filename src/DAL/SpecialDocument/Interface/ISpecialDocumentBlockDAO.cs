using System.Collections.Generic;
using IS.DaldeNia.Platform.Core.Data;

namespace IS.DaldeNia.Platform.DAL.Common.DAL.SpecialDocument.Interface
{
    /// <summary>
    /// Класс доступа к данным для блоков и пачек спец. документов
    /// </summary>
    public interface ISpecialDocumentBlockDAO
    {
        /// <summary>
        /// Получить блок по ID
        /// </summary>
        /// <param name="id">ID</param>
        SpecialDocumentBlock GetById(long id);

        /// <summary>
        /// Получить документ из активного блока
        /// </summary> 
        List<Core.Data.SpecialDocument> GetAcviteSpecialDocumentForRegion(List<long?> statusesList, long subtypeId,  long Inspectorate_Id, long? block_Id = null);

        /// <summary>
        /// Получить документы из активных блоков.
        /// </summary>
        /// <param name="statusesList">Список статусов.</param>
        /// <param name="subtypeId">Тип.</param>
        /// <param name="Inspectorate_Id">Инспекция.</param>
        /// <param name="block_Id">Серия.</param>
        List<Core.Data.SpecialDocument> GetActiveSpecialDocument(List<long?> statusesList, long subtypeId, long Inspectorate_Id, long? block_Id = null);
        
        /// <summary>
        /// Получить документ из других блоков.
        /// </summary>
        /// <param name="serie">Серия.</param>
        /// <param name="startNumber">Начальный номер.</param>
        /// <param name="endNumber">Конечный номер.</param>
        /// <param name="typeId">Тип.</param>
        /// <param name="blockId">Блок.</param>
        /// <param name="receiptInvoiceWayBill">Документ.</param>
        RegionReceiptInvoiceWaybill GetOtherReceiptInvoiceWaybill(string serie, int startNumber, int endNumber, long typeId, long blockId, RegionReceiptInvoiceWaybill receiptInvoiceWayBill);
    }
}
