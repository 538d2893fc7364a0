/*
 * Data access for special documents (numbered blanks grouped into blocks). It answers queries over
 * them and moves them through their lifecycle. A document's state is a history of
 * SpecialDocumentState rows rather than a single field. Most queries here find the latest row
 * inline: newest ChangeDate first, and on equal dates the state type with the higher Level. State
 * changes either add a row (ChangeState, ChangeStateWithoutTransaction, AddSpecialDocumentState),
 * delete the latest row (the Undo methods) or overwrite its type (SetSpoiled). Helper DAOs built
 * inside methods share the injected unit of work, but some methods open their own
 * UnitOfWorkPlatform and commit on their own. Some methods save immediately, while others only
 * attach entities and leave SaveChanges to the caller. The class also assembles raw SQL text for
 * paging, filtering and bulk updates.
 */
using System;
using System.Collections.Generic;
using System.Data.Entity;
using System.Linq;
using System.Text;
using System.Transactions;
using System.Xml;
using IS.DaldeNia.DAL.Common;
using IS.DaldeNia.Platform.Core.Data;
using IS.DaldeNia.Platform.Core.Data.Consts;
using IS.DaldeNia.Platform.Core.Data.Enum;
using IS.DaldeNia.Platform.DAL.Common.DAL.SpecialDocument.Interface;
using IS.DaldeNia.Platform.Common;
using Newtonsoft.Json;

namespace IS.DaldeNia.Platform.DAL.Common
{
    /// <summary>
    /// Entity Framework DAO for SpecialDocument entities on top of AbstractDAO. It uses the shared
    /// _unitOfWork both for its own DbSet and for the state, option and inspectorate DAOs it
    /// creates on demand.
    /// </summary>
    public class SpecialDocumentPlatformDAO : AbstractDAO<IS.DaldeNia.Platform.Core.Data.SpecialDocument>, ISpecialDocumentDAO
    {
        public SpecialDocumentPlatformDAO(UnitOfWorkBase context) : base(context)
        {
        }

        /// <summary>
        /// Eager-loading view used by the base class and by GetWriteOffSpecialDocumentByBlock and
        /// GetAll. It loads the block and every state together with its type and inspector, so
        /// state-history checks can run in memory without further loads.
        /// </summary>
        protected override IQueryable<SpecialDocument> DbSetView
        {
            get
            {
                return
                    DbSet.Include(x => x.SpecialDocumentBlock)
                         .Include(x => x.SpecialDocumentState.Select(y => y.SpecialDocumentStateType))
                         .Include(x => x.SpecialDocumentState.Select(y => y.Inspector));
            }
        }

        /// <summary>
        /// Отменить выдачу, если выдача произошла в данный момент 
        /// </summary>
        /// <param name="item">бланк</param>
        /// <returns></returns>
        public void UndoIssue(SpecialDocument item)
        {
            // Reloads the document by id so the check below works on its stored state history
            // rather than on whatever the caller passed in.
            SpecialDocument sp = GetById(item.Id);
            // Only a document whose current state is Issued or InInspections can be rolled back;
            // for any other state the method silently does nothing.
            if (sp.CurrentState.SpecialDocumentStateType_Id != (long)SpecialDocumentStateTypeEnum.Issued
                && sp.CurrentState.SpecialDocumentStateType_Id != (long)SpecialDocumentStateTypeEnum.InInspections) //на всякий случай
            {
                return;
            }

            // Deleting this latest state row makes the previous row in the history the current
            // state again; DeleteAndCommit persists the removal at once.
            SpecialDocumentState state = sp.CurrentState;

            // delete current state
            new SpecialDocumentStatePlatformDAO(_unitOfWork).DeleteAndCommit(state);
        }

        /// <summary>
        /// Отменить выдачу, если выдача произошла в данный момент ПЗ
        /// </summary>
        /// <param name="item">бланк</param>
        /// <returns></returns>
        public void UndoIssueBeforeState(SpecialDocument item)
        {
            SpecialDocument sp;
            // An Id of 0 means the document has not been stored yet, so there is nothing to reload
            // and the passed instance itself is used.
            if (item.Id != 0)
            {
                sp = GetById(item.Id);
            }
            else 
            {
                //если бланк был создан в ИС
                sp = item;
            }
            // A document without a current state is left untouched. Otherwise the state is removed
            // through DeleteFromLocal, which works on the tracked entities rather than through a
            // committed delete as in UndoIssue.
            if (sp.CurrentState != null)
            {
                // delete current state
                new SpecialDocumentStatePlatformDAO(_unitOfWork).DeleteFromLocal(sp.CurrentState);
            }
        }

        /// <summary>
        /// Установить выдан
        /// </summary>
        /// <param name="item"></param>
        /// <returns></returns>
        public SpecialDocumentState Issue(SpecialDocument item, Inspector inspector, DateTime dateTime)
        {
            // Moves a document from FoundASpecialDocument to Issued. Nothing is saved here; the
            // new state is only attached, so the caller must call SaveChanges.
            return ChangeState(item, inspector, (long)SpecialDocumentStateTypeEnum.FoundASpecialDocument, (long)SpecialDocumentStateTypeEnum.Issued, dateTime);
        }

        /// <summary>
        /// Установить испорчено
        /// </summary>
        /// <param name="item"></param>
        /// <returns></returns>
        public SpecialDocumentState Spoil(SpecialDocument item, Inspector inspector, DateTime dateTime)
        {
            // The document is first re-read with its states through UpdateSpecialDocument, so the
            // date check in ChangeState sees the stored history. The fromState is null because
            // spoiling is allowed from any state.
            return ChangeState(UpdateSpecialDocument(item), inspector, null, (long)SpecialDocumentStateTypeEnum.Spoiled,
                               dateTime);
        }

        /// <summary>
        /// перевести на склад в инспекции
        /// </summary>
        /// <param name="item">спецпродукция</param>
        /// <param name="inspector"></param>
        /// <param name="dateTime"></param>
        /// <returns></returns>
        public SpecialDocumentState IssueToTradingOrganization(SpecialDocument item, Inspector inspector, DateTime dateTime)
        {
            // On the main host the expected source state is Receipt; on other hosts it is
            // FoundASpecialDocument. In both cases the target is InInspections.
            if (Current.IsMain)
            {
                return ChangeState(item, inspector, (long)SpecialDocumentStateTypeEnum.Receipt, (long)SpecialDocumentStateTypeEnum.InInspections,
                           dateTime);
            }

            return ChangeState(item, inspector, (long)SpecialDocumentStateTypeEnum.FoundASpecialDocument, (long)SpecialDocumentStateTypeEnum.InInspections,
                           dateTime);

        }

        /// <summary>
        /// Метод перевода состояния без транзакции. Использовать только в транзакциях.
        /// </summary>
        /// <param name="item"></param>
        /// <param name="inspector"></param>
        /// <param name="fromState"></param>
        /// <param name="toState"></param>
        /// <param name="dateTime"></param>
        /// <returns></returns>
        public void ChangeStateWithoutTransaction(SpecialDocument item, Inspector inspector, long? fromState, long toState, DateTime dateTime)
        {
            // Works on a freshly loaded copy rather than on the caller's instance. The new state
            // is added and saved through _unitOfWork, and no transaction is opened here, so the
            // caller's transaction scope must cover the whole change.
            var sp = GetById(item.Id);
            // The new date must be strictly later than the current state's date. For example, a
            // current state at 10:00:00 rejects a new date of 10:00:00 and accepts 10:00:01.
            if (sp.CurrentState.ChangeDate >= dateTime)
                throw new ApplicationException(String.Format("Дата последнего статуса спецпродукции не может быть большей или равной дате выдачи спецпродукции! Дата выдачи спецпродукции должна быть позже {0:dd.MM.yyyy H:mm:ss}.", sp.CurrentState.ChangeDate));

            // A null fromState skips the state check; otherwise the current state type id must
            // equal it exactly.
            if (fromState != null && sp.CurrentState.SpecialDocumentStateType_Id != fromState)
            {
                throw new ApplicationException(String.Format("Спецпродукция {0} находится в неверном статусе. Выдача спецпродукции доступна только из статуса Получена!", sp.SerieNumber));
            }

            // The state row is created with only its type id set, not the type entity, and is then
            // linked to the reloaded document.
            SpecialDocumentState state = new SpecialDocumentStatePlatformDAO(_unitOfWork).Add(
                new SpecialDocumentState
                {
                    ChangeDate = dateTime,
                    SpecialDocumentStateType_Id = toState,
                    Inspector = inspector
                });
            sp.SpecialDocumentState.Add(state);

            _unitOfWork.SaveChanges();
        }

        /// <summary>
        /// Adds a state on the caller's instance without saving and returns it. The only check is
        /// that dateTime is later than the current state's ChangeDate, as in the example above. The
        /// state type entity is loaded by id from toState, so an unknown id fails inside that
        /// lookup.
        /// </summary>
        public SpecialDocumentState ChangeState(SpecialDocument item, Inspector inspector, long? fromState, long toState, DateTime dateTime)
        {
            if (item.CurrentState.ChangeDate >= dateTime)
                throw new ApplicationException(String.Format("Дата последнего статуса спецпродукции не может быть большей или равной дате выдачи спецпродукции! Дата выдачи спецпродукции должна быть позже {0:dd.MM.yyyy H:mm:ss}.", item.CurrentState.ChangeDate));

            SpecialDocumentState state = new SpecialDocumentStatePlatformDAO(_unitOfWork).Add(
                new SpecialDocumentState
                {
                    ChangeDate = dateTime,
                    SpecialDocumentStateType = new SpecialDocumentStateTypeDAO(_unitOfWork).GetById(toState),
                    Inspector = inspector
                });

            item.SpecialDocumentState.Add(state);

            return state;
        }

        /// <summary>
        /// Возвращает все бланки проведённых операций по типу операции
        /// </summary>
        /// <param name="operation_Id">Id типа операции</param>
        /// <returns>коллекция бланков</returns>
        public List<SpecialDocument> GetByOperation(long operation_Id)
        {
            // Selects documents that have at least one OperationSpecialDocument link to the given
            // operation, with each state's type preloaded.
            List<SpecialDocument> query =
                  DbSet.Include(x => x.SpecialDocumentState.Select(y => y.SpecialDocumentStateType))
                  .Where(x => x.OperationSpecialDocument.Any(y => y.Operation_Id == operation_Id))
                  .ToList();

            return query;
        }

        /// <summary>
        /// Получить спец.продукцию по блоку
        /// </summary>
        /// <param name="block_Id">ID блока</param>
        /// <returns>список спецпродукций</returns>
        public List<SpecialDocument> GetByBlock(long block_Id)
        {
            // Matches the block by its foreign key column, so the block entity itself is not
            // loaded; states and their types are.
            List<SpecialDocument> query =
                  DbSet.Include(x => x.SpecialDocumentState.Select(y => y.SpecialDocumentStateType))
                  .Where(x => x.SpecialDocumentBlock_Id == block_Id).ToList();

            return query;
        }

        /// <summary>
        /// Проверка наличия в ограничении
        /// </summary>
        /// <param name="sd">SpecialDocument</param>
        /// <returns>true - попадает в ограничение, false - нет</returns>
        public bool CheckInLimit(SpecialDocument sd)
        {
            // The limits are read per document type from platform options. An empty character part
            // or a zero digit part means that part of the bound is absent.
            var lowLimitCharacters = "";
            int lowLimitDigits = 0;
            var highLimitCharacters = "";
            int highLimitDigits = 0;

            new PlatformOptionDAO(_unitOfWork).GetLimitsSpecialDocument(sd.SpecialDocumentBlock.InternalSubtype.SpecialDocumentType_Id.Value,
                                                           out lowLimitCharacters,
                                                           out lowLimitDigits,
                                                           out highLimitCharacters,
                                                           out highLimitDigits);

            // lowVal and highVal are used only to decide whether a bound exists at all. A bound
            // with empty characters and zero digits becomes "", which means no restriction on that
            // side.
            var lowVal = lowLimitCharacters + (lowLimitDigits != 0 ? lowLimitDigits.ToString() : "");
            var highVal = highLimitCharacters + (highLimitDigits != 0 ? highLimitDigits.ToString() : "");

                                                                        
            // The document passes when it is at or above the low bound and at or below the high
            // bound. For example, with low "AB"/100 and high "AB"/500, a document in serie "AB"
            // numbered 250 compares 1 against the low bound and -1 against the high bound, so it
            // returns true.
            if ((lowVal.Length > 0 && CompareWithLimit(sd, lowLimitCharacters, lowLimitDigits) >= 0 || lowVal.Length == 0) &&
                (highVal.Length > 0 && CompareWithLimit(sd, highLimitCharacters, highLimitDigits) <= 0 || highVal.Length == 0))
            {
                return true;
            }

            return false;
        }

        /// <summary>
        /// Сравнение серии и номера бланка с границей ограничения
        /// </summary>
        private static int CompareWithLimit(SpecialDocument sd, string limitCharacters, int limitDigits)
        {
            // The serie is compared first with String.CompareTo, which is culture-sensitive; a
            // null serie is treated as "". Any difference in serie decides the result regardless
            // of the number.
            if (!string.IsNullOrEmpty(limitCharacters))
            {
                int c = (sd.SpecialDocumentBlock.Serie ?? "").CompareTo(limitCharacters);
                if (c != 0)
                {
                    return c;
                }
            }
            // With no digit part, a matching serie counts as equal to the bound, so the number is
            // not checked.
            if (limitDigits == 0)
            {
                return 0;
            }
            // Returns -1, 0 or 1 by numeric comparison. For example, number 250 against a limit of
            // 500 gives -1.
            return sd.Number < limitDigits ? -1 : (sd.Number > limitDigits ? 1 : 0);
        }

        /// <summary>
        /// Путь к файлу настроек
        /// </summary>
        private static string _appFile { get { return AdministrationDAO.GetAppDataFolder() + @"\appConfig.xml"; } }

        /// <summary>
        /// Попытаться прочитать значение из файла настроек
        /// </summary>
        /// <param name="doc">Файл конфигурации</param>
        /// <param name="paramName">Имя параметра</param>
        /// <param name="defaultValue">Значение по умолчанию</param>
        /// <returns>Значение параметра</returns>
        public static string TryRead(XmlDocument doc, string paramName, string defaultValue)
        {
            // Takes the inner text of the first element with the given tag name anywhere in the
            // document. A null document or a missing tag yields defaultValue.
            if (doc != null && doc.GetElementsByTagName(paramName).Count > 0 && doc.GetElementsByTagName(paramName).Item(0).InnerText != null)
            {
                return doc.GetElementsByTagName(paramName).Item(0).InnerText;
            }

            return defaultValue;
        }

        /// <summary>
        /// Получить спец.продукцию по названию блока и типу
        /// </summary>
        /// <param name="block">блок спецпродукции</param>
        /// <param name="operation">операция</param>
        /// <returns>список свидетельств</returns>
        public List<SpecialDocument> Get(SpecialDocumentBlock block, Core.Data.Operation operation)
        {
            // A missing block or operation yields an empty list instead of an exception.
            if (block == null || operation == null)
            {
                return new List<SpecialDocument>();
            }

            // Keeps documents of the block that are either still available (latest state is
            // FoundASpecialDocument) or already tied to this operation. This way a document used
            // by the operation stays in the list after it leaves the available state. The results
            // are sorted by number.
            var spList = DbSet
                .Where(x => x.SpecialDocumentBlock.Id == block.Id && (x.SpecialDocumentState.Any(y => y.Id == x.SpecialDocumentState.OrderByDescending(u => u.ChangeDate).ThenByDescending(a => a.SpecialDocumentStateType.Level).FirstOrDefault().Id &&
                                                                    y.SpecialDocumentStateType_Id == (long) SpecialDocumentStateTypeEnum.FoundASpecialDocument) || x.OperationSpecialDocument.Any(y => y.Operation.Id == operation.Id)))
                .OrderBy(x => x.Number).ToList();

            return spList;
        }

        /// <summary>
        /// Получить спец. продукцию по инспекции
        /// </summary>
        /// <param name="inspectorate_Id"></param>
        /// <returns></returns>
        public List<SpecialDocument> GetByInspectorateId(long inspectorate_Id)
        {
            // If any document of this inspectorate was received through a waybill whose inspector
            // belongs to an inspectorate with Code 0, the first branch returns every document in
            // the set without filtering.
            if (DbSet.Any(x => x.SpecialDocumentBlock.ReceiptInvoiceWaybill.Inspector.Inspectorate.Id == inspectorate_Id && x.SpecialDocumentBlock.ReceiptInvoiceWaybill.Inspector.Inspectorate.Code == 0))
            {
                List<SpecialDocument> spListMain =
                    DbSet.Include(x => x.SpecialDocumentState.Select(z => z.SpecialDocumentStateType))
                         .Include(x => x.SpecialDocumentState.Select(z => z.Inspector))
                         .Include(x => x.SpecialDocumentBlock.Subtype)
                        .ToList();

                return spListMain;
            }

            // Otherwise it keeps the inspectorate's documents whose latest state type has exactly
            // the name "На складе в инспекции". The match is on the type name, not on a type id.
            List<SpecialDocument> spList =
                DbSet.Include(
                    x =>
                    x.SpecialDocumentState.Select(z => z.SpecialDocumentStateType))
                    .Include(x => x.SpecialDocumentState.Select(z => z.Inspector))
                    .Include(x => x.SpecialDocumentBlock.Subtype)
                    .Where(
                        x =>
                        x.SpecialDocumentBlock.ReceiptInvoiceWaybill.Inspector.Inspectorate.Id ==
                        inspectorate_Id && x.SpecialDocumentState.Any(y => y.SpecialDocumentStateType.Name == "На складе в инспекции" && y.Id == x.SpecialDocumentState.OrderByDescending(u => u.ChangeDate).ThenByDescending(a => a.SpecialDocumentStateType.Level).FirstOrDefault().Id)).ToList();

            return spList;
        }

        /// <summary>
        /// получить все бланки для типа операции находяшиесь в инспекции
        /// </summary>
        /// <param name="specialDocument_Id">special_document_type_id — идентификатор типа бланка (для всех свидетельств берем тип 1)</param>
        /// <param name="Inspectorate_Id">Incpectorate_Id — идентификатор инспекции для отбора списка свидетельств. значение Current.Inspectorate_Id</param>
        /// <returns>список бланков</returns>
        public List<SpecialDocument> GetOnSpecialDocumentType(long specialDocument_Id, long? Inspectorate_Id = null)
        {
            // When no inspectorate is given, Current.Inspectorate_Id is used.
            long inspectorateId = Inspectorate_Id == null ? Current.Inspectorate_Id : Inspectorate_Id.Value;

            // The first filter requires the given document type and a latest state of
            // FoundASpecialDocument. The second filter only requires that some state in the
            // history, not necessarily the latest, was recorded by an inspector of the
            // inspectorate.
            return
                DbSet.Include(x => x.SpecialDocumentBlock)
                .Where(x => x.SpecialDocumentBlock.Subtype.SpecialDocumentType.Id == specialDocument_Id && x.SpecialDocumentState.FirstOrDefault(e => e.SpecialDocumentStateType_Id == (long)SpecialDocumentStateTypeEnum.FoundASpecialDocument
                                                                        && e.Id == x.SpecialDocumentState.OrderByDescending(u => u.ChangeDate).ThenByDescending(a => a.SpecialDocumentStateType.Level).FirstOrDefault().Id) != null)
                .Where(x =>
                            x.SpecialDocumentState.Any(e => e.Inspector.Inspectorate_Id == inspectorateId))
                .ToList();
        }

        /// <summary>
        /// Получить специальный документ (свидетельство) по названию блока и типу
        /// </summary>
        /// <param name="type"></param>
        /// <returns></returns>
        public SpecialDocument Get(SpecialDocumentTypeEnum type)
        {
            // Maps the enum to a type id; unsupported enum values throw NotImplementedException
            // from GetIdType.
            var typeSpecialDocument = GetIdType(type);

            // Collects documents of that type whose latest state is FoundASpecialDocument, loading
            // their waybill so they can be ordered in memory below.
            var query = DbSet.Include(x => x.SpecialDocumentBlock.ReceiptInvoiceWaybill)
                .Include(x => x.SpecialDocumentState).Include(x => x.SpecialDocumentBlock.Subtype.SpecialDocumentType)
                             .Where(x => x.SpecialDocumentBlock.Subtype.SpecialDocumentType.Id == typeSpecialDocument  
                                 && x.SpecialDocumentState.FirstOrDefault(e => e.SpecialDocumentStateType_Id == (long)SpecialDocumentStateTypeEnum.FoundASpecialDocument
                                                                        && e.Id == x.SpecialDocumentState.OrderByDescending(u => u.ChangeDate).ThenByDescending(a => a.SpecialDocumentStateType.Level).FirstOrDefault().Id) != null)
                             .ToList();

            if (query.Count > 0)
            {
                // Picks the document from the earliest receipt waybill by OperationDate, then the
                // lowest number. Null is returned when nothing is available.
                return query.OrderBy(x => x.SpecialDocumentBlock.ReceiptInvoiceWaybill.OperationDate).ThenBy(x => x.Number).First();
            }
            return null;
        }

        public SpecialDocument GetFromLocal(string serie, int number, long type)
        {
            try
            {
                // Searches only entities already tracked in the context (the Local collections)
                // and sends no database query. The joins keep documents whose block and subtype
                // are also tracked. SingleOrDefault returns null for no match and throws if more
                // than one tracked document matches.
                return
                    DbSet.Local.Join(_unitOfWork.DbSet<SpecialDocumentBlock>().Local, sp => sp.SpecialDocumentBlock.Id,
                        sdb => sdb.Id, (sp, sdb) => new {sp, sdb})
                        .Join(_unitOfWork.DbSet<Subtype>().Local, a => a.sdb.Subtype.Id, st => st.Id, (a, st) => new {a, st})
                        .Where(
                            a => a.a.sp.Number == number && a.a.sp.SpecialDocumentBlock.Serie == serie && a.a.sp.SpecialDocumentBlock.Subtype.Id == type)
                        .Select(a => a.a.sp)
                        .SingleOrDefault();
            }
            catch (FormatException)
            {
                // A FormatException raised during the lookup is rethrown as
                // NotImplementedException with a fixed message; the number argument is not placed
                // into the text.
                throw new NotImplementedException(string.Format(@"Неправильный номер", number));
            }
        }

        /// <summary>
        /// Получить свидетельства из локальной базы. (Это слепок на момент начала выдачи)
        /// </summary>
        /// <param name="serie"></param>
        /// <param name="number"></param>
        /// <param name="subtype"></param>
        /// <returns></returns>
        public SpecialDocument Get(string serie, int number, long subtype)
        {
            try
            {
                    // Queries the database first and returns the first document matching serie,
                    // number and subtype, or null.
                    return DbSet.Include(x => x.SpecialDocumentBlock.Subtype).Include(x => x.SpecialDocumentState)
                            .Where(
                                x => x.Number == number && x.SpecialDocumentBlock.Serie == serie && x.SpecialDocumentBlock.Subtype.Id == subtype)
                            .FirstOrDefault();
            }
            catch (FormatException)
            {
                try
                {
                    // Only if the database query raises FormatException does the method fall back
                    // to the tracked Local entities with the same conditions.
                    return DbSet.Local.Where(
                                x => x.Number == number && x.SpecialDocumentBlock.Serie == serie && x.SpecialDocumentBlock.Subtype.Id == subtype)
                                .FirstOrDefault();
                }
                catch (FormatException)
                {
                    throw new NotImplementedException(string.Format(@"Отсутствует бланк {0} {1} ", serie, number));
                }
            }
        }

       

        private long GetIdType(SpecialDocumentTypeEnum type)
        {
            // Three enum values are translated to platform type ids; any other value throws
            // NotImplementedException with the value in the message.
            switch (type)
            {
                case SpecialDocumentTypeEnum.Certificate:
                    return PlatformSpecialDocumentTypeConsts.Certificate;
                case SpecialDocumentTypeEnum.TempCertificateIssueOperation:
                    return PlatformSpecialDocumentTypeConsts.TempCertificateIssueOperation;

                case SpecialDocumentTypeEnum.TimeResolution:
                    return PlatformSpecialDocumentTypeConsts.TimeResolution;

                default:
                    throw new
                            NotImplementedException(string.Format(@"Неподдерживаемый тип SpecialDocumentTypeEnum: {0}",
                                                                  type));
            }
        }

        public SpecialDocument Get(long idOperation)
        {
            // The id is matched against the Id of the OperationSpecialDocument link row, not
            // against Operation_Id. Single throws if no such link exists.
            return _unitOfWork.DbSet<OperationSpecialDocument>().Include(x => x.SpecialDocument.SpecialDocumentBlock).Single(x => x.Id == idOperation).SpecialDocument;


        }

        /// <summary>
        /// перевести все грамоты в данном состояние в испорчено
        /// </summary>
        /// <param name="serie">серия грамоты</param>
        /// <param name="number">номер грамоты</param>
        public void SetSpoiled(string serie, int number, SpecialDocumentTypeEnum type)
        {
            try
            {
                // Uses its own UnitOfWorkPlatform, so the change is saved and committed
                // independently of _unitOfWork and is not visible to entities already loaded
                // there.
                using (UnitOfWorkPlatform unitOfWorkPlatform = new UnitOfWorkPlatform())
                {
                    var typeSpecialDocument = GetIdType(type);

                    // Single requires exactly one document with this serie, number and document
                    // type; none or several throw.
                    var specialDocument =
                     unitOfWorkPlatform.DbSet<SpecialDocument>().Include(x => x.SpecialDocumentState).Single(
                         x =>
                         x.Number == number && x.SpecialDocumentBlock.Serie == serie &&
                         x.SpecialDocumentBlock.Subtype.SpecialDocumentType.Id == typeSpecialDocument);

                    // Finds the id of the latest state (newest date, then highest Level) in the
                    // loaded history.
                    var specialText = specialDocument.SpecialDocumentState.FirstOrDefault(
                        x =>
                        x.Id ==
                        specialDocument.SpecialDocumentState.OrderByDescending(u => u.ChangeDate).ThenByDescending(a => a.SpecialDocumentStateType.Level).FirstOrDefault()
                                       .Id).Id;

                    // The state row is loaded again by id together with its inspector before being
                    // changed.
                    var state = unitOfWorkPlatform.DbSet<SpecialDocumentState>().Include(x => x.Inspector).Single(x => x.Id == specialText);

                    // The existing latest state is relabelled as Spoiled instead of adding a new
                    // state, so its date and inspector stay as they were.
                    state.SpecialDocumentStateType_Id = (long)SpecialDocumentStateTypeEnum.Spoiled;

                    unitOfWorkPlatform.SaveChanges();
                }
            }
            catch (ArgumentNullException)
            {
                // ArgumentNullException and FormatException are converted to
                // NotImplementedException with fixed messages; other exceptions, such as those
                // from Single, pass through unchanged.
                throw new NotImplementedException(" Невозможно перевести данную спецродукции в статус испорчено");
            }
            catch (FormatException)
            {
                throw new NotImplementedException(string.Format(@"Неправельный номер"));
            }
        }

        public List<SpecialDocument> GetBusy(long blockId, long inspectorate_Id, bool isLocal = false, bool isIssue = false, int? startNumber = null, int? endNumber = null, SpecialDocumentBlock block = null)
        {
            var Inspectorate = new InspectorateDAO(_unitOfWork).GetByIdWithoutItems(inspectorate_Id);

            // A document is "busy" when its latest state differs from this state type. For issuing
            // it is FoundASpecialDocument; otherwise it is Receipt on the main host and
            // FoundASpecialDocument elsewhere.
            long state;
            if (isIssue)
            {
                state = (long)SpecialDocumentStateTypeEnum.FoundASpecialDocument;
            }
            else
            {
                state = Current.IsMain ? (long)SpecialDocumentStateTypeEnum.Receipt : (long)SpecialDocumentStateTypeEnum.FoundASpecialDocument;
            }

            RegionOption regionOption;

            // сделано чтобы в центральной КИС-е можно было открыть торговлю
            using (var pl = new UnitOfWorkPlatform())
            {
                // The IsCentralHost option is read through a separate short-lived platform unit of
                // work.
                regionOption = new PlatformRegionOptionDAO(pl).Get((long)RegionOptionEnum.IsCentralHost);
            }
            
            // Only when the option exists, is not "1", and a block instance is supplied, the
            // block's own loaded documents are filtered in memory. The result is those that have
            // at least one state and whose latest state is not the target state.
            if (regionOption != null && regionOption.ValueData != "1" && block != null)
            {
                return
                    block.SpecialDocument.Where(
                        x =>
                        x.SpecialDocumentState.Any(
                            e =>
                            x.SpecialDocumentState.OrderByDescending(u => u.ChangeDate).ThenByDescending(a => a.SpecialDocumentStateType.Level).FirstOrDefault().
                                                                           SpecialDocumentStateType_Id != state)).ToList();
            }

            if (!isLocal)
            {
                // In issue mode with both bounds given, the number range is inclusive on both
                // ends. For example, startNumber 10 and endNumber 20 keep numbers 10 through 20.
                if (isIssue && startNumber != null && endNumber != null)
                {
                    return
                        DbSet.Where(x => x.SpecialDocumentBlock.Id == blockId && 
                        (x.Number > startNumber || x.Number == startNumber) && (x.Number == endNumber || x.Number < endNumber) &&
                            x.SpecialDocumentState.Where(e => e.SpecialDocumentStateType_Id != state && e.Id == x.SpecialDocumentState.OrderByDescending(u => u.ChangeDate).ThenByDescending(a => a.SpecialDocumentStateType.Level).FirstOrDefault().
                                                                           Id).Count() > 0).ToList();
                }


                // Without a range, every busy document of the block is returned from the database.
                return
                    DbSet.Where(x => x.SpecialDocumentBlock.Id == blockId &&
                            x.SpecialDocumentState.Where(e => e.SpecialDocumentStateType_Id != state && e.Id == x.SpecialDocumentState.OrderByDescending(u => u.ChangeDate).ThenByDescending(a => a.SpecialDocumentStateType.Level).FirstOrDefault().
                                                                           Id).Count() > 0).ToList();
            }

            // With isLocal set, the same two filters run over the tracked Local documents instead
            // of the database.
            if (isIssue && startNumber != null && endNumber != null)
            {
                return
                        DbSet.Local.Where(x => x.SpecialDocumentBlock.Id == blockId &&
                                               (x.Number > startNumber || x.Number == startNumber) && (x.Number == endNumber || x.Number < endNumber) &&
                                x.SpecialDocumentState.Where(e => e.SpecialDocumentStateType_Id != state && e.Id == x.SpecialDocumentState.OrderByDescending(u => u.ChangeDate).ThenByDescending(a => a.SpecialDocumentStateType.Level).FirstOrDefault().
                                                                               Id).Count() > 0).ToList();
            }
            return DbSet.Local.Where(x => x.SpecialDocumentBlock.Id == blockId &&
                                x.SpecialDocumentState.Where(e => e.SpecialDocumentStateType_Id != state && e.Id == x.SpecialDocumentState.OrderByDescending(u => u.ChangeDate).ThenByDescending(a => a.SpecialDocumentStateType.Level).FirstOrDefault().
                                                                           Id).Count() > 0).ToList();
        }

        public List<SpecialDocument> GetBusyReceptWayBill(long wayBillId)
        {
            // Keeps documents of the receipt waybill whose latest state type id is neither 1 nor
            // 2. Block subtype, waybill and states are loaded with them.
            return
                DbSet.Include(x => x.SpecialDocumentBlock.Subtype).Include(x => x.SpecialDocumentBlock.ReceiptInvoiceWaybill)
                     .Include(x => x.SpecialDocumentState)
                     .Where(
                         x =>
                         x.SpecialDocumentBlock.ReceiptInvoiceWaybill.Id == wayBillId && x.SpecialDocumentState.FirstOrDefault(e => e.Id == x.SpecialDocumentState.OrderByDescending(u => u.ChangeDate).ThenByDescending(a => a.SpecialDocumentStateType.Level).FirstOrDefault().
                                                                                                     Id && e.SpecialDocumentStateType_Id != 2 && e.SpecialDocumentStateType_Id != 1) != null).ToList();
        }


        /// <summary>
        /// Списание бланков со склада
        /// </summary>
        /// <param name="blockId"></param>
        /// <returns></returns>
        public int GetWriteOffSpecialDocumentByBlock(long blockId)
        {
            // Counts the block's documents whose latest state type id is 5 or 6. The matching
            // documents are loaded through DbSetView and counted in memory.
            return
                DbSetView.Where(
                            x =>
                            x.SpecialDocumentBlock.Id == blockId &&
                            x.SpecialDocumentState.FirstOrDefault(r => r.Id == x.SpecialDocumentState.OrderByDescending(z => z.ChangeDate).ThenByDescending(a => a.SpecialDocumentStateType.Level).FirstOrDefault().Id &&
                                                          (r.SpecialDocumentStateType_Id == 6 ||
                                                           r.SpecialDocumentStateType_Id == 5)) != null).ToList().Count;
        }

        public int GetGaveSpecialDocumentByBlock(long blockId)
        {
            return 0;
        }

        protected string GetStorageRemainsInspectorateQueryForPaging(long inspectorate_Id, DateTime startDate, DateTime endDate,
             bool onlyNonzero, string search)
        {
            // The dates pass through StartOfDay and EndOfDay before being written into the SQL
            // text with a fixed yyyyMMdd HH:mm:ss.fff pattern.
            startDate = startDate.StartOfDay();
            endDate = endDate.EndOfDay();

            string query =
                "SELECT * FROM fnStorageRemainsInspectorate('{0:yyyyMMdd HH:mm:ss.fff}','{1:yyyyMMdd HH:mm:ss.fff}',{2}) WHERE ({3} = 0 OR Residue > 0)";
            // With onlyNonzero the clause becomes "1 = 0 OR Residue > 0", so only rows with a
            // positive Residue remain. Otherwise "0 = 0" keeps all rows.
            string queryResult = string.Format(query, startDate, endDate, inspectorate_Id,
                                               onlyNonzero ? "1" : "0");

            if (!string.IsNullOrWhiteSpace(search))
            {
                // The search text is appended as is after the WHERE clause, so it must be valid
                // SQL continuing that clause.
                queryResult += search;
            }

            return queryResult;
            
        }

        protected string GetStorageRemainsInspectoratePaging(string query, int start, int limit, string sort)
        {
            // Wraps the query in a row_number window ordered by sort and returns rows start + 1
            // through start + limit. For example, start 20 and limit 10 give rows 21 to 30.
            return
                string.Format(
                    "select * from (select row_number() over(order by " + sort + ") as _pagenumber, t.* from ({0}) t) q where _pagenumber between {1} and {2} order by " +
                    sort, query, start + 1, start + limit, sort);
        }

        public static string GetPaging(string s, int start, int limit, string sort)
        {
            // Same paging as above, but Id is added as a tie-breaker in the row_number ordering,
            // so rows with equal sort values get a stable page position.
            return
                string.Format(
                    "select * from (select row_number() over(order by " + sort + ", Id) as _pagenumber, t.* from ({0}) t) q where _pagenumber between {1} and {2} order by " +
                    sort, s, start + 1, start + limit, sort);
        }

        protected string GetQueryFilterSearch(long InspectorateId, int InspectorateCode, DateTime startDate, DateTime endDate, string name,
            string serie, string number, string state, string regionWaybillNumber,
            string waybillNumber, long? id)
        {
            // Each non-empty filter adds a condition followed by " AND ". Single quotes in values
            // are doubled so the value stays inside its SQL string literal. Text fields use LIKE
            // with % on both sides, while state is compared exactly.
            var sb = new StringBuilder(" WHERE ");
            if (!String.IsNullOrWhiteSpace(name))
                sb.Append("Name like('%" + name.Replace("'", "''") + "%') AND ");
            if (!String.IsNullOrWhiteSpace(serie))
                sb.Append("Serie like('%" + serie.Replace("'", "''") + "%') AND ");
            if (!String.IsNullOrWhiteSpace(number))
                sb.Append("NumberFormatted like('%" + number.Replace("'", "''") + "%') AND ");
            if (!String.IsNullOrWhiteSpace(state))
                sb.Append("State ='" + state.Replace("'", "''") + "' AND ");
            if (!String.IsNullOrWhiteSpace(regionWaybillNumber))
                sb.Append("RegionWaybillNumber like('%" + regionWaybillNumber.Replace("'", "''") + "%') AND ");
            if (!String.IsNullOrWhiteSpace(waybillNumber))
                sb.Append("Waybill like('%" + waybillNumber.Replace("'", "''") + "%') AND ");
            // The id condition is appended last and has no trailing " AND ".
            if (id != null)
                sb.Append("Id =" + id);

            // With no filters at all the builder is emptied, so no WHERE is produced.
            if (sb.ToString() == " WHERE ")
            {
                sb.Clear();
            }
            else
                sb.Replace(" AND ", "", sb.Length - 6, 6);//trim AND

            return sb.ToString();
        } 

        /// <summary>
        /// Отменить выдачу спецпродукции
        /// </summary>
        /// <param name="specialDocumentId"></param>
        /// <param name="inspector_Id"></param>
        public void UndoGaveSpecialDocument(long specialDocumentId, long inspector_Id)
        {
            SpecialDocument sp = null;
            try
            {
                // Loads the document with block, states (with type and inspector) and operation
                // links. Any failure, including a missing id for Single, is rethrown as
                // ApplicationException with the original message.
                sp = DbSet.Include(x => x.SpecialDocumentBlock).Include(x => x.SpecialDocumentState.Select(y => y.SpecialDocumentStateType)).Include(
                            x => x.SpecialDocumentState.Select(y => y.Inspector))
                        .Include(x => x.OperationSpecialDocument)
                        .Single(x => x.Id == specialDocumentId);               

            }
            catch (Exception ex)
            {
                throw new ApplicationException(String.Format("Ошибка при получении объекта {0}.{1}", DbSetView.GetType(), ex.Message));
            }

            bool isMain = false;

            using (var pl = new UnitOfWorkPlatform())
            {
                var regionOption = new PlatformRegionOptionDAO(pl).Get((long) RegionOptionEnum.IsCentralHost);
                // Here the main-host decision comes from the IsCentralHost region option being
                // "1", not from Current.IsMain.
                isMain = regionOption.ValueData == "1";
            }


            if (isMain)
            {
                // On the main host the state to remove is CurrentStateByChangedate. It may only be
                // removed when it is Issued and the document has no operation links; otherwise
                // NotImplementedException is thrown.
                if (
                        sp.CurrentStateByChangedate.SpecialDocumentStateType_Id ==
                        (long) SpecialDocumentStateTypeEnum.
                                   Issued && sp.OperationSpecialDocument.Count == 0)
                {
                    new SpecialDocumentStatePlatformDAO(_unitOfWork).DeleteAndCommit(sp.CurrentStateByChangedate.Id);
                }
                else
                    throw new
                            NotImplementedException(
                                String.Format(@"Перевод в статус 'Приход' возможен только из статуса 'Выдан' и при отсутствии связи с операцией"));
            }
            else
            {
                // Elsewhere the latest state is found by date and then Level, and the same Issued
                // and no-operation-link rule applies before that state row is deleted and
                // committed.
                var lastStatus = sp.SpecialDocumentState.Single(x => x.Id == sp.SpecialDocumentState.OrderByDescending(u => u.ChangeDate).ThenByDescending(a => a.SpecialDocumentStateType.Level).FirstOrDefault().Id).SpecialDocumentStateType_Id;
                if (lastStatus == (long)SpecialDocumentStateTypeEnum.Issued && sp.OperationSpecialDocument.Count == 0 )
                {
                    new SpecialDocumentStatePlatformDAO(_unitOfWork).DeleteAndCommit(
                        sp.SpecialDocumentState.Single(
                            x =>
                            x.Id ==
                            sp.SpecialDocumentState.OrderByDescending(u => u.ChangeDate).ThenByDescending(a => a.SpecialDocumentStateType.Level).FirstOrDefault().Id)
                        );    
                }
                else
                throw new
                        NotImplementedException(
                            String.Format(@"Перевод в статус 'Приход' возможно только из статуса 'Выдан' и при отсутствии связи с операцией"));
            }
        }

        /// <summary>
        /// Получить все испорченные бланки инспекции
        /// </summary>
        /// <param name="inspectorate_Id"></param>
        /// <returns></returns>
        public List<SpecialDocument> GetSpoiled(long inspectorate_Id)
        {
            // Keeps documents of which some state was recorded by an inspector of the inspectorate
            // and whose latest state is Spoiled and was recorded by an inspector of that same
            // inspectorate.
            return
                DbSet.Include(x => x.SpecialDocumentState)
                     .Include(x => x.SpecialDocumentState.Select(z => z.SpecialDocumentStateType))
                     .Include(x => x.SpecialDocumentState.Select(z => z.Inspector))
                     .Include(x => x.SpecialDocumentBlock.Subtype)
                     .Where(
                         x =>
                         x.SpecialDocumentState.Any(
                             e => e.Inspector.Inspectorate_Id == inspectorate_Id)).Where(
                                 x => x.SpecialDocumentState.Any(
                                     y =>
                                     y.Id == x.SpecialDocumentState.OrderByDescending(u => u.ChangeDate).ThenByDescending(a => a.SpecialDocumentStateType.Level).FirstOrDefault().Id && y.SpecialDocumentStateType_Id == (long)SpecialDocumentStateTypeEnum.
                                                                                                                                                                                                        Spoiled &&
                                     y.Inspector.Inspectorate_Id == inspectorate_Id)).ToList();
        }

        public void AddSpecialDocumentState(SpecialDocument document, long state, DateTime changeDate)
        {
        
                // Appends a new state unconditionally and without saving, using only the date and
                // type id.
                document.SpecialDocumentState.Add(new SpecialDocumentState(changeDate, state));
        }

        public void AddSpecialDocumentState(SpecialDocument document, long state, DateTime changeDate, Inspector inspector, SpecialDocumentStateType specialDocumentStateType)
        {
            // Finds the latest state's type (newest date, then highest Level). A new state is
            // added only when it differs, so repeating the current state adds nothing; for
            // example, a document already Issued stays with one Issued row.
            var lastStatus = document.SpecialDocumentState.SingleOrDefault(x => x.Id == document.SpecialDocumentState.OrderByDescending(u => u.ChangeDate).ThenByDescending(a => a.SpecialDocumentStateType.Level).FirstOrDefault().Id).SpecialDocumentStateType_Id;

            if (lastStatus != state)
            {
                document.SpecialDocumentState.Add(new SpecialDocumentState(changeDate, state, null,
                                                                       specialDocumentStateType, inspector));
            }
        }

        public void AddSpecialDocumentState(SpecialDocument document, long state, DateTime changeDate, Inspector inspector)
        {

            // Same duplicate guard as the previous overload, but the state type entity is loaded
            // by id with Single, so an unknown state id throws.
            var lastStatus = document.SpecialDocumentState.SingleOrDefault(x => x.Id == document.SpecialDocumentState.OrderByDescending(u => u.ChangeDate).ThenByDescending(a => a.SpecialDocumentStateType.Level).FirstOrDefault().Id).SpecialDocumentStateType_Id;

            if (lastStatus != state)
            {
                document.SpecialDocumentState.Add(new SpecialDocumentState(changeDate, state, null,
                                                                       _unitOfWork.DbSet<SpecialDocumentStateType>().Single(x=>x.Id==state), inspector));
            }

        }

        public List<SpecialDocument> GetAll(int codeRegion, int codeInspectorate)
        {
            // Selects documents received through waybills whose inspector's inspectorate has the
            // given inspectorate code and region code.
            return
                DbSetView.Where(x => x.SpecialDocumentBlock.ReceiptInvoiceWaybill.Inspector.Inspectorate.Code == codeInspectorate
                && x.SpecialDocumentBlock.ReceiptInvoiceWaybill.Inspector.Inspectorate.RegionCode == codeRegion).ToList();
        }

        public List<SpecialDocument> GetAll(int codeRegion, int codeInspectorate, List<long> specialDocumentTypeList)
        {
            // The ids are copied into a List<long?> because SpecialDocumentType_Id is nullable.
            // Contains on a List<long> would not accept that nullable value in the query.
            var nullableSpecialDocumentTypeList = new List<long?>();
            specialDocumentTypeList.ForEach(x =>
            {
                nullableSpecialDocumentTypeList.Add(x);
            });
            return
                DbSet.Include(x => x.SpecialDocumentBlock).Include(x => x.SpecialDocumentState.Select(e => e.SpecialDocumentStateType)).Include(x => x.OperationSpecialDocument)
                .Where(x => nullableSpecialDocumentTypeList.Contains(x.SpecialDocumentBlock.Subtype.SpecialDocumentType_Id) 
                    && x.SpecialDocumentBlock.ReceiptInvoiceWaybill.Inspector.Inspectorate.Code == codeInspectorate
                    && x.SpecialDocumentBlock.ReceiptInvoiceWaybill.Inspector.Inspectorate.RegionCode == codeRegion).ToList();
        }

        /// <summary>
        /// Корректировка статуса бланка
        /// </summary>
        /// <param name="inspectorate_Id"></param>
        public void CorrectState(long inspectorate_Id)
        {
            // Runs the spUpdateSpecialDocumentState stored procedure for one inspectorate, passing
            // the id as a command parameter.
            _unitOfWork.ExecuteCommand("EXEC [dbo].[spUpdateSpecialDocumentState] @Inspectorate_Id = {0}", inspectorate_Id);
        }

        public void SaveNoUsmtStatus(IEnumerable<long> selectedDocIds)
        {
            // Builds a comma-separated id list. For example, ids 3 and 7 become "3,7," and Trim
            // then turns it into "3,7".
            var selectedDocIdsStr = "";
            foreach (var idStr in selectedDocIds)
            {
                selectedDocIdsStr += idStr.ToString() + ",";
            }
            selectedDocIdsStr = selectedDocIdsStr.Trim(',');

            // Toggles the NoUSMT flag on each listed row: 0 or NULL becomes 1, and any other value
            // becomes 0.
            string query = @"UPDATE  dbo.SpecialDocumentSet
                                 SET
                                    NoUSMT =
                                    (
                                        CASE
                                            WHEN
                                                (NoUSMT = 0 OR NoUSMT IS NULL) 
                                            THEN
                                                1
                                            ELSE
                                                0
                                        END
                                    )  WHERE id IN ("+ selectedDocIdsStr +")";

            _unitOfWork.ExecuteCommand(query, new object[] { null });
            
        }

        public string GetSpecialDocumentIssuedInspectorateName(string serie, int? number, long subtype)
        {
            // Returns null without querying when the serie is null or empty or the number is
            // missing.
            if (String.IsNullOrEmpty(serie) || !number.HasValue)
            {
                return null;
            }
            // Calls the fnGetSpecialDocumentIssuedInspectorateName SQL function with parameters
            // and returns the first Name, or null if there are no rows.
            return _unitOfWork.ExecuteQuery<string>("SELECT Name from fnGetSpecialDocumentIssuedInspectorateName({0},{1},{2})", serie, number, subtype).FirstOrDefault();
        }

        public void FakeUpdateSpecialDocument(long id)
        {
            // Issues an UPDATE that writes Number back with its own value, so the row is updated
            // without any column value changing.
            _unitOfWork.ExecuteCommand("UPDATE SpecialDocumentSet SET Number = Number WHERE Id = {0}", id);
        }

        public SpecialDocument UpdateSpecialDocument(SpecialDocument specialDocument)
        {
            // Despite its name, this only reads the document again from the database with its
            // states. It returns null when no row has that id.
            return DbSet.Where(x => x.Id == specialDocument.Id).Include(x => x.SpecialDocumentState).SingleOrDefault();
        }

        public List<SpecialDocument> GetSpecialDocumentsNotSubjectToIssuance(int startNumber, int endNumber, long specialDocumentBlock_Id)
        {
            var listByNumberNew = new List<SpecialDocument>();

            // The number range is inclusive, and only the block's foreign key is compared.
            var query = DbSet.Where(x => x.SpecialDocumentBlock_Id == specialDocumentBlock_Id && x.Number >= startNumber && x.Number <= endNumber);
            // Projects each document to its Id, its Number and its two newest states by ChangeDate
            // only, without the Level tie-breaker.
            var queryNew = query.Select(x => new { x.Id, x.Number, SpecialDocumentState = x.SpecialDocumentState.OrderByDescending(y => y.ChangeDate).Take(2) }).ToList();

            foreach (var document in queryNew)
            {
                // A document whose only state is FoundASpecialDocument is still available and is
                // skipped.
                if (document.SpecialDocumentState.Count() == 1)
                {
                    if (document.SpecialDocumentState.Any(x => x.SpecialDocumentStateType_Id == (long)SpecialDocumentStateTypeEnum.FoundASpecialDocument))
                    {
                        continue;
                    }   
                }
                // A document whose two newest states include both FoundASpecialDocument and
                // Canceled is also skipped. For example, a document with states Found then Issued
                // is returned, while one with Found then Canceled is not.
                if (document.SpecialDocumentState.Any(x => x.SpecialDocumentStateType_Id == (long)SpecialDocumentStateTypeEnum.FoundASpecialDocument)
                        && document.SpecialDocumentState.Any(x => x.SpecialDocumentStateType_Id == (long)SpecialDocumentStateTypeEnum.Canceled))
                        {
                            continue;
                        }

                        // The result holds new, untracked SpecialDocument instances carrying only
                        // Id, Number and at most two states, not entities from the context.
                        listByNumberNew.Add(new SpecialDocument
                        {
                            Id = document.Id,
                            Number = document.Number,
                            SpecialDocumentState = document.SpecialDocumentState.ToList()
                        });
            }

            return listByNumberNew;
        }

        public SpecialDocument GetByIdForSave(long id)
        {
            try
            {
                // Loads one document with its block waybill and states with type and inspector.
                // Any failure, including a missing id for Single, is rethrown as
                // ApplicationException carrying the original message.
                return DbSet
                    .Where(x => x.Id == id).Include(x => x.SpecialDocumentBlock.ReceiptInvoiceWaybill)
                    .Include(x => x.SpecialDocumentState.Select(y => y.SpecialDocumentStateType))
                    .Include(x => x.SpecialDocumentState.Select(y => y.Inspector)).Single();
            }
            catch (Exception ex)
            {
                throw new ApplicationException(String.Format("Ошибка при получение объекта {0}.{1}", DbSetView.GetType(), ex.Message));
            }
        }
    }
}
