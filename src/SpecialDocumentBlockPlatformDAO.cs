using System.Collections.Generic;
using System.Data.Entity;
using System.Linq;
using IS.DaldeNia.Platform.Core.Data;
using IS.DaldeNia.Platform.DAL.Common.DAL.SpecialDocument.Interface;

namespace IS.DaldeNia.Platform.DAL.Common
{
    /// <summary>
    /// Класс содержит методы, для работы с таблицей бланков спец документов,
    /// а так же дополнительные БЛ для начиличся бланков
    /// </summary>
    public class SpecialDocumentBlockPlatformDAO : AbstractDAO<IS.DaldeNia.Platform.Core.Data.SpecialDocumentBlock>, ISpecialDocumentBlockDAO
    {
        /// <summary>
        /// Конструктор
        /// </summary>
        /// <param name="context">Уровень данных</param>
        public SpecialDocumentBlockPlatformDAO(UnitOfWorkBase context) : base(context) { }

        /// <summary>
        /// Метод проверят есть ли данный бланк в базе,
        /// пода странным условиям:
        /// 1 считать что бланк под номером x дает согласие , 
        /// и он привязан к одому от договору, 
        /// что в таком случае выдится ошибка, что бланк уже выдаваился по договору.
        /// 
        /// 2 Он может быть выдан по договору,  
        /// 
        /// 3 может быть просто добавлен, 
        /// 
        /// 4 может быть аннулирован, 
        /// 
        /// 5 может дать согласие и при этом находится внутри инспектората, так как в основной таблице данный бланки прослежены не будут, 
        /// так как по ним не создавался документ (договор,согласие)  
        /// </summary>
        /// <param name="serie"> Серия бланка </param>
        /// <param name="startNumber">  начальный номер бланка </param>
        /// <param name="endNumber">  Конечный номер бланка </param>
        /// <param name="typeId">Id типа бланка</param>
        /// <param name="blockId">Если мы пытаемся сохранить бланк, который находится в регионе и его нужно кидать в инспекторат,
        /// а при этом мы получим блок с таким же id ,что и бланк в регионе который мы отправлем, 
        /// что бы это пропустить и не выдать ошибки
        /// </param>
        /// <param name="receiptInvoiceWayBill">Если мы тянем блок из региона и выдаем договора и согласия, тогда этот блок будет null.
        /// И если мы попытаемся проверить наличие бланка у нас возникнет ошибка что он является дубликатом. Из за того, что наш блок возьмет сам себя.
        /// Соответсвенно нам нужно исключить себя же из списка, берря его список бланков.
        /// </param>
        /// <returns>
        /// Возвращает найденный блок , либо же null
        /// </returns>
        public RegionReceiptInvoiceWaybill GetOtherReceiptInvoiceWaybill(string serie, int startNumber, int endNumber, long typeId, long blockId, RegionReceiptInvoiceWaybill receiptInvoiceWayBill)
        {
            SpecialDocumentBlock regionReceiptInvoiceWaybill = null;
            // Region option 27 set to "1" widens the search to blocks of every inspectorate; any
            // other value limits it to waybills whose inspector belongs to the current
            // inspectorate.
            if (new PlatformRegionOptionDAO(_unitOfWork).Get(27L).ValueData == "1")
            {
                // The three overlap clauses cover a stored range holding endNumber, holding
                // startNumber, or lying wholly inside the requested range. Example: stored 10-20
                // against requested 15-25 matches by the second clause, against 5-30 by the third.
                regionReceiptInvoiceWaybill = DbSet.Where(x => x.Serie == serie
                                                && ((x.StartNumber <= endNumber && x.EndNumber >= endNumber) ||
                                                    (x.StartNumber <= startNumber && x.EndNumber >= startNumber) ||
                                                    (x.StartNumber >= startNumber && x.EndNumber <= endNumber))
                                                && x.Subtype.Id == typeId
                                                && x.Id != blockId)
                                              .Include(x => x.ReceiptInvoiceWaybill)
                                              .FirstOrDefault();
            }
            else
            {
                // Blocks whose waybill or inspector is absent cannot match here, because the
                // filter reaches through ReceiptInvoiceWaybill.Inspector.
                regionReceiptInvoiceWaybill = DbSet.Where(x => x.Serie == serie
                                                && ((x.StartNumber <= endNumber && x.EndNumber >= endNumber) ||
                                                    (x.StartNumber <= startNumber && x.EndNumber >= startNumber) ||
                                                    (x.StartNumber >= startNumber && x.EndNumber <= endNumber))
                                                && x.Subtype.Id == typeId
                                                && x.ReceiptInvoiceWaybill.Inspector.Inspectorate_Id == Current.Inspectorate_Id
                                                && x.Id != blockId)
                                              .Include(x => x.ReceiptInvoiceWaybill)
                                              .FirstOrDefault();
            }

            if (regionReceiptInvoiceWaybill == null && receiptInvoiceWayBill != null)
            {
                // Fallback for a waybill whose blocks are not yet in the database: its own
                // in-memory blocks are searched with the same overlap test, so a range repeated
                // within one unsaved waybill is also caught.
                regionReceiptInvoiceWaybill = receiptInvoiceWayBill.SpecialDocumentBlock.Where(x =>
                    x.Serie == serie
                    && ((x.StartNumber <= endNumber && x.EndNumber >= endNumber) ||
                        (x.StartNumber <= startNumber && x.EndNumber >= startNumber) ||
                        (x.StartNumber >= startNumber && x.EndNumber <= endNumber))
                    && x.Subtype.Id == typeId).FirstOrDefault();
            }


            if (regionReceiptInvoiceWaybill != null)
            {
                // A match whose Id equals blockId is the block being saved itself, so it is not
                // reported as a conflict and null is returned; any other match yields its waybill.
                return blockId != regionReceiptInvoiceWaybill.Id ? regionReceiptInvoiceWaybill.ReceiptInvoiceWaybill : null;
            }

            return null;
        }

        /// <summary>
        /// Метод для получения истории
        /// </summary>
        /// <param name="statusesList">Выборка на получения статусов</param>
        /// <param name="subtypeId">Выборка на поучения подтипов</param>
        /// <param name="Inspectorate_Id">Выборка на получение инспекторатов юзера</param>
        /// <param name="block_Id">Выборка на получение историю по id Блока</param>
        /// <returns>Список найденных договоров \ согласий</returns>
        public List<Core.Data.SpecialDocument> GetActiveSpecialDocument(List<long?> statusesList, long subtypeId, long Inspectorate_Id, long? block_Id = null)
        {
            // Without block_Id a state is kept if it is the newest of its document, where newest
            // means no other state has a later ChangeDate or the same ChangeDate with a higher
            // state Level. When block_Id is given, every state of documents on that block passes
            // instead, so their history is returned and no other document's.
            var lastRecords =
            _unitOfWork.DbSet<SpecialDocumentState>().AsNoTracking()
              .Where(x => ((block_Id != null && x.SpecialDocument.SpecialDocumentBlock_Id == block_Id) || (block_Id == null && !x.SpecialDocument.SpecialDocumentState.Any(y => y.ChangeDate > x.ChangeDate || (y.ChangeDate == x.ChangeDate && y.SpecialDocumentStateType.Level > x.SpecialDocumentStateType.Level)))))
              .Where(x => x.Inspector.Inspectorate.Id == Inspectorate_Id)
              .Where(x => x.SpecialDocument.SpecialDocumentBlock.Subtype.Id == subtypeId)
            //отбираем по статусу
              .Where(x => statusesList.Contains(x.SpecialDocumentStateType_Id))
              .Where(x => x.SpecialDocument.SpecialDocumentBlock.InspectorateSpecialDocumentBlock.Any(y => y.InspectorateReceiptInvoiceWaybill.Inspector.Inspectorate_Id == Inspectorate_Id))
              .Select(x => x.SpecialDocument)
              .Include(x => x.SpecialDocumentBlock)
              .ToList();

            // A document can appear more than once if several of its states pass the filters,
            // since no Distinct is applied.
            return lastRecords;
        }


        /// <summary>
        /// Метов для получения Истории с стороны региона
        /// </summary>
        /// <param name="statusesList">Выборка на получения статусов</param>
        /// <param name="subtypeId">Выборка на поучения подтипов</param>
        /// <param name="Inspectorate_Id">Выборка на получение инспекторатов юзера</param>
        /// <param name="block_Id">Выборка на получение историю по id Блока</param>
        /// <returns>Список найденных договоров \ согласий</returns>
        public List<Core.Data.SpecialDocument> GetAcviteSpecialDocumentForRegion(List<long?> statusesList, long subtypeId, long Inspectorate_Id, long? block_Id = null)
        {
            IQueryable<IS.DaldeNia.Platform.Core.Data.SpecialDocumentState> query = _unitOfWork.DbSet<SpecialDocumentState>().AsNoTracking()
              .Where(x => x.Inspector.Inspectorate.Id == Inspectorate_Id)
              .Where(p => p.SpecialDocument.SpecialDocumentBlock.Subtype.Id == subtypeId && p.SpecialDocument.SpecialDocumentBlock.IsCreatedInInspectorate == false)
              .Where(x => statusesList.Contains(x.SpecialDocumentStateType_Id));
            // With block_Id given, all states of that block's documents that pass the status
            // filter are returned, not only the newest, so the result can hold the same document
            // several times.
            if (block_Id.HasValue)
            {
                query = query.Where(x => x.SpecialDocument.SpecialDocumentBlock_Id == block_Id);
            }
            else
            {
                // Without block_Id only the newest state of each document counts, ordered by
                // ChangeDate and then by state Level on equal dates.
                query = query.Where(x => !x.SpecialDocument.SpecialDocumentState.Any(y => y.ChangeDate > x.ChangeDate || (y.ChangeDate == x.ChangeDate && y.SpecialDocumentStateType.Level > x.SpecialDocumentStateType.Level)));
            }

            var lastRecords = query.Select(x => x.SpecialDocument).Include(x => x.SpecialDocumentBlock).ToList();
            return lastRecords;
        }
    }    
}
