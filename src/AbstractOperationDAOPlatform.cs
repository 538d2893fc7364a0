using System;
using System.Collections.Generic;
using System.Data.Entity;
using System.Linq;
using System.Transactions;
using IS.DaldeNia.DAL.Common;
using IS.DaldeNia.Platform.Common.Delegates;
using IS.DaldeNia.Platform.Core.Data;
using IS.DaldeNia.Platform.Core.Data.Interface;
using IS.DaldeNia.Platform.DAL.Operation;

namespace IS.DaldeNia.Platform.DAL.Common
{
    /// <summary>
    /// Абстрактный класс работы с операциями
    /// </summary>
    /// <typeparam name="T">Тип столбца операции</typeparam>
    public abstract class AbstractOperationDAOPlatform<T>
        : AbstractDAO<T>, IAbstractOperationDAO<T> where T : Core.Data.Operation
    {
        /// <summary>
        /// Действия с начислениями перед окончательным сохранением операции
        /// </summary>
        protected abstract void BeforeSaveOperation(long? charge_Id, long? oldCharge_Id, long operation_Id);

        public AbstractOperationDAOPlatform(UnitOfWorkBase context)
            : base(context)
        {
        }
        /// <summary>
        /// Представление для выборки операция
        /// </summary>
        protected override IQueryable<T> DbSetView
        {
            // Loads each linked document together with its block and subtype, so the subtype
            // checks during saving do not need extra lazy loads.
            get { return DbSet.Include(x => x.OperationSpecialDocument.Select(y => y.SpecialDocument.SpecialDocumentBlock.Subtype)); }
        }

        /// <summary>
        /// Получить операцию по Id вместе с PaidAction (в методе AbstractOperationDAO <see cref="AbstractOperationDAO{T}.GetById"/> не возможно)
        /// </summary>
        /// <param name="id">Id операции</param>
        /// <returns>Операция</returns>
        public Core.Data.Operation GetWithPaidAction(long id)
        {
            // Single throws when no operation has this id, so a missing id surfaces as an
            // exception rather than null.
            var operation = _unitOfWork.DbSet<Core.Data.Operation>().Where(o => o.Id == id).Single();
            // Loads the paid actions into the same unit of work, so the returned operation's
            // PaidAction navigation is filled by the context rather than by an Include.
            new PaidActionDAO(_unitOfWork).Load(id);
            return operation;
        }

        /// <summary>
        /// Удаляет фотокопию из бд
        /// </summary>
        /// <param name="submittedDocumentList"></param>
        public void RemovePhotocopy(List<SubmittedDocument> submittedDocumentList)
        {
            foreach (var sd in submittedDocumentList)
            {
                // Photocopies are matched by owner id and the owner type name, so photocopies of
                // other object kinds that share the same id are left alone.
                if (_unitOfWork.DbSet<Photocopy>().Any(x => x.Object_Id == sd.Id && x.ObjectType == "SubmittedDocument"))
                {
                    // The query is copied with ToList before any removal, so Remove never changes
                    // the set being enumerated. Removals are only marked here and take effect on
                    // the next SaveChanges of this unit of work.
                    foreach (Photocopy p in _unitOfWork.DbSet<Photocopy>().Where(x => x.Object_Id == sd.Id && x.ObjectType == "SubmittedDocument").ToList())
                    {
                        _unitOfWork.DbSet<Photocopy>().Remove(p);
                    }
                }
            }
        }

        /// <summary>
        /// Отменить установку статуса при выдаче спецпродукции
        /// </summary>
        /// <param name="operation_Id"></param>
        public void UndoSpecialDocumentIssue(long operation_Id)
        {
            try
            {
                var specialDocumentList = new SpecialDocumentPlatformDAO(_unitOfWork).GetByOperation(operation_Id);
                foreach (var sd in specialDocumentList)
                {
                    // Only the state recorded for the issue is rolled back; a document without one
                    // is skipped.
                    var ss = sd.CurrentStateByGave;
                    if (ss != null)
                    {
                        if (ss.SpecialDocumentStateType_Id.HasValue)
                        {
                            // A state without a state type id is not deleted.
                            new SpecialDocumentStatePlatformDAO(_unitOfWork).DeleteFromLocal(ss);
                            // Изменение записи для обновления в конфликте
                            _unitOfWork.ExecuteCommand("UPDATE SpecialDocumentSet SET Number = Number WHERE Id = {0}", sd.Id);
                        }
                    }
                }
            }
            catch (Exception e)
            {
                // Any failure in the rollback is rethrown with a fixed message, and the original
                // exception is kept as the inner exception.
                throw new Exception("Откат бланков спецпродукции при удалении: возникли непредвиденные проблемы", e);
            }
        }

        /// <summary>
        /// Удаление записи по Id из таблицы T (будет удалена операция и связанные с ней записи из моста).
        /// Перед удалением операции удаляются фотокопии и откатываются статусы выданной спецпродукции.
        /// </summary>
        /// <param name="id">Id записи</param>
        public override void Delete(long id)
        {
            // Photocopies and issue states are handled before the operation is marked for removal.
            // All of it is committed together by the caller's SaveChanges.
            DeleteStateSpecialDocumentAndPhotocopy(id);
            // Удаление операции.
            DbSet.Remove(GetByIdWithoutItems(id));
        }

        /// <summary>
        /// Удаление фотокопий представленных документов и откат статусов выданной спецпродукции операции
        /// </summary>
        /// <param name="id">Id удаляемой Операции (Сделки, ПСД)</param>
        public void DeleteStateSpecialDocumentAndPhotocopy(long id)
        {
            // Удаление фотокопии.
            using (UnitOfWorkPlatform unitOfWPlatform = new UnitOfWorkPlatform())
                this.RemovePhotocopy(new SubmittedDocumentDAO(unitOfWPlatform).Get(id));
            // Откат статусов выданной спецпродукции.
            this.UndoSpecialDocumentIssue(id);
        }

        /// <summary>
        /// Удалить операцию из бд и подтвердить действие.
        /// </summary>
        /// <param name="id"></param>
        public override void DeleteAndCommit(long id)
        {
            // Delete only marks changes; SaveChanges commits the photocopies, the rolled-back
            // states and the operation in one call.
            Delete(id);
            _unitOfWork.SaveChanges();
        }

        /// <summary>
        /// Сохранение операции и всех привязанных документов в контексте с перерасчетом статусов спецпродукции (без checkPayments)
        /// </summary>
        /// <param name="operation">Операция</param>
        /// <param name="inspector_Id">Id сотрудника</param>
        /// <param name="isEdit">true - создание, false - редактирование</param>
        /// <param name="checkPayments">true - автоматическая привязка платежей, false - нет</param>
        /// <returns>Список дополнительных статусов спецдокументов</returns>
        private List<SpecialDocumentState> SaveWithStates(T operation, long inspector_Id,
            bool isEdit, bool checkPayments, out string errorMessage, long personNumber, long? paymentDocument_Id)
        {
            // Collects every state created or removed during recalculation, so callers can detach
            // them from the context after saving or after a failure.
            var fakeStateList = new List<SpecialDocumentState>();
            try
            {
                errorMessage = string.Empty;
                // A true result from automatic binding is treated as an incomplete binding, and an
                // explanatory message is built. The message returned by the binding is appended to
                // the text.
                if (checkPayments && new PaymentDAO(_unitOfWork).AutoAddPaidAction(operation.PaidAction.ToList(), personNumber, paymentDocument_Id, out errorMessage, false))
                {
                    var linkedPayments = operation.PaidAction.SelectMany(x => x.Payment); ;
                    if (linkedPayments.Count() > 0)
                    {
                        // Distinct document numbers are joined, so payments from documents 12 and
                        // 15 read "12, №15" after the leading "№ ".
                        var numbers = String.Join(", №", linkedPayments.Select(x => x.PaymentDocument.Number).Distinct().ToArray());
                        var word = " платёж";
                        // The plural depends on the number of payments, not on distinct documents.
                        // Two payments from one document give the plural wording with a single
                        // number.
                        if (linkedPayments.Count() > 1)
                        {
                            word = "ы платежи";
                        }
                        errorMessage = String.Format(@"Привязан{2} № {0}. Операция оплачена частично, автоматически привязать другой платёж не удалось.{1}", numbers, errorMessage, word);
                    }
                    else
                    {
                        errorMessage = @"Не удалось связать платёжный документ и операцию." + errorMessage;
                    }
                    // Without this option the message is only returned to the caller and saving
                    // continues with partial payment.
                    if (Options.CheckMoneyRemains)
                    {
                        throw new System.ApplicationException(errorMessage + "\n" + @"Недостаточно денежных средств для проведения операции!");
                    }
                }

                var inspector = new InspectorDAO(_unitOfWork).GetById(inspector_Id);

                var oldDocumentList = new List<SpecialDocument>();
                var newDocumentList = new List<SpecialDocument>();

                oldDocumentList = new SpecialDocumentPlatformDAO(_unitOfWork).GetByOperation(operation.Id);
                newDocumentList.AddRange(operation.OperationSpecialDocument.Where(x => x.SpecialDocument != null)
                    .Select(x => x.SpecialDocument));
                // For a checkup, the documents of the linked checkup operation join both lists, so
                // they are issued and rolled back together with this operation's documents.
                if (operation is ITempRegistrationOperation && (operation as ITempRegistrationOperation).IsCheckup)
                {
                    if ((operation as ITempRegistrationOperation).GetCheckupId != null)
                    {
                        oldDocumentList.AddRange(new SpecialDocumentPlatformDAO(_unitOfWork).GetByOperation((operation as ITempRegistrationOperation).GetCheckupId.Value)); newDocumentList.AddRange((operation as ITempRegistrationOperation).GetCheckupSpecialDocument);
                    }
                }

                // Устанавливаем статус выдачи
                // Проверяем что документ выдается (не повторно)
                foreach (var oldDocument in newDocumentList.Where(x => oldDocumentList.All(y => y.Id != x.Id)))
                {
                    // Десериализация CurrentState для больших объёмов данных (7000+ записей) занимала порядка минуты, неясно почему, возможно связанно с ленивой загрузкой сериалайзера
                    var stateType_Id = _unitOfWork.DbSet<SpecialDocument>().Where(x => x.Id == oldDocument.Id).Include(x => x.SpecialDocumentState.Select(e => e.SpecialDocumentStateType)).Single().CurrentState.SpecialDocumentStateType_Id.Value;
                    // A newly attached document must currently be in the Issued or
                    // IssuedToInspector state, otherwise it counts as already given out. Value
                    // throws if the current state has no type.
                    if (stateType_Id != (long)SpecialDocumentStateTypeSpecial.Issued && stateType_Id != (long)SpecialDocumentStateTypeSpecial.IssuedToInspector)
                    {
                        throw new ApplicationException(String.Format("Бланк серия {0} № {1} уже выдан.", oldDocument.SpecialDocumentBlock.Serie, oldDocument.FormattedNumber));
                    }
                }
                // Отменяем выдачу для документов которые перестали быть выданными
                var specialDocDAO = new SpecialDocumentPlatformDAO(_unitOfWork);
                // Documents that were on the operation before and are now absent lose their
                // current state. That state is recorded so it can be detached later.
                foreach (var oldDocument in oldDocumentList.Where(x => newDocumentList.All(y => y.Id != x.Id)))
                {
                    fakeStateList.Add(oldDocument.CurrentState);
                    new SpecialDocumentStatePlatformDAO(_unitOfWork).DeleteFromLocal(oldDocument.CurrentState);
                    // Изменение записи для обновления в конфликте
                    specialDocDAO.FakeUpdateSpecialDocument(oldDocument.Id);
                }

                // Only documents that are new to the operation get an issue state; documents kept
                // from before are handled in the next loop.
                foreach (var newDocument in newDocumentList.Where(x => oldDocumentList.All(y => y.Id != x.Id)))
                {
                    if (operation is ITradingOrganizationIssueWaybill)
                    {
                        fakeStateList.Add(
                            new SpecialDocumentPlatformDAO(_unitOfWork).IssueToTradingOrganization(newDocument, inspector,
                                operation.OperationDate.Value));
                    }
                    else if (operation is IAdministrativeViolationOperation)
                    {
                        // Resolution blanks are issued on the resolution creation time when it is
                        // set. All other blanks use the operation date, and OperationDate.Value
                        // throws if it is empty.
                        if ((operation as IAdministrativeViolationOperation).GetResolutionCreatingDatetime != null && newDocument.SpecialDocumentBlock != null &&
                            (newDocument.SpecialDocumentBlock.Subtype_Id == (long)Subtype.Resolution || newDocument.SpecialDocumentBlock.Subtype_Id == (long)Subtype.ResolutionOnOffence))
                        {
                            fakeStateList.Add(new SpecialDocumentPlatformDAO(_unitOfWork).Issue(newDocument, inspector,
                                (operation as IAdministrativeViolationOperation).GetResolutionCreatingDatetime.Value));
                        }
                        else
                        {
                            fakeStateList.Add(new SpecialDocumentPlatformDAO(_unitOfWork).Issue(newDocument, inspector,
                                operation.OperationDate.Value));
                        }
                    }
                    else
                    {
                        fakeStateList.Add(new SpecialDocumentPlatformDAO(_unitOfWork).Issue(newDocument, inspector,
                            operation.OperationDate.Value));
                    }
                }
                // Обновляем документы под которыми уже имеются статусы
                foreach (var oldDocument in newDocumentList.Where(x => oldDocumentList.Any(y => y.Id == x.Id)))
                {
                    // Documents without an active state are not re-dated; only a note is added to
                    // the message.
                    if (new SpecialDocumentStatePlatformDAO(_unitOfWork).GetActiveStateCheck(oldDocument.Id) != null)
                    {
                        // Loads the states when the collection is empty, so that the previous
                        // state can be found.
                        if (oldDocument.SpecialDocumentState.Count == 0)
                            new SpecialDocumentStatePlatformDAO(_unitOfWork).GetActiveState(oldDocument.Id);

                        // Takes the state just before the current one: newest first by change
                        // date, with ties broken by the higher type level.
                        var oldState = oldDocument.SpecialDocumentState.OrderByDescending(x => x.ChangeDate).ThenByDescending(y => y.SpecialDocumentStateType.Level).Skip(1).Take(1).FirstOrDefault();

                        var editingState = oldDocument.CurrentState;
                        var oldStateChangeDate = editingState.ChangeDate;
                        // As at issue, the Resolution and ResolutionOnOffence subtypes take the
                        // resolution time.
                        if (operation is IAdministrativeViolationOperation && (operation as IAdministrativeViolationOperation).GetResolutionCreatingDatetime != null && oldDocument.SpecialDocumentBlock != null &&
                            (oldDocument.SpecialDocumentBlock.Subtype_Id == (long)Subtype.Resolution || oldDocument.SpecialDocumentBlock.Subtype_Id == (long)Subtype.ResolutionOnOffence))
                        {
                            editingState.ChangeDate = (operation as IAdministrativeViolationOperation).GetResolutionCreatingDatetime.Value;
                        }
                        else
                        {
                            editingState.ChangeDate = operation.OperationDate;
                        }
                        if (oldState != null)
                        {
                            // The issue date may not move before the preceding state. An equal
                            // date is allowed.
                            if (editingState.ChangeDate < oldState.ChangeDate)
                            {
                                // Restores the tracked state's date before throwing, so the
                                // context is not left holding the rejected date.
                                editingState.ChangeDate = oldStateChangeDate;
                                throw new ApplicationException(String.Format("Дата последнего статуса спецпродукции не может быть большей или равной дате выдачи спецпродукции! Дата выдачи должна быть больше {0:dd.MM.yyyy H:mm:ss}.", oldState.ChangeDate));
                            }
                        }
                    }
                    else
                    {
                        // This case appends to the message and does not stop the save.
                        errorMessage += " \nСпецпродукция не имеет статусов!";
                    }
                }

                //Портим актуальные документы
                foreach (var oldDocument in operation.SpoiledSpecialDocumentList)
                {
                    // Every document in the spoiled list receives a spoil state dated with the
                    // operation date.
                    fakeStateList.Add(
                        new SpecialDocumentPlatformDAO(_unitOfWork).Spoil(oldDocument, inspector,
                            operation.OperationDate.Value));
                }

                return fakeStateList;
            }
            catch (Exception e)
            {
                // On failure the states created so far are detached before rethrowing, so a later
                // SaveChanges on this context will not persist them.
                foreach (SpecialDocumentState s in fakeStateList)
                {
                    _unitOfWork.Detach(s);
                }
                throw e;
            }
        }

        /// <summary>
        /// Сохранение операции и всех привязанных документов в контексте с перерасчетом статусов спецпродукции (без checkPayments)
        /// </summary>
        /// <param name="operation">Операция</param>
        /// <param name="inspector_Id">Id сотрудника</param>
        /// <param name="isEdit">true - создание, false - редактирование</param>
        /// <param name="checkPayments">true - автоматическая привязка платежей, false - нет</param>
        /// <param name="errorMessage">Ошибка, написанная в транзакции</param>
        public void Save(T operation, long inspector_Id, bool isEdit, bool checkPayments, out string errorMessage,
            long personNumber, long? paymentDocument_Id, bool isTrackerEnabled = true)
        {
            SaveWithDelegate(operation, inspector_Id, isEdit, checkPayments, out errorMessage,
                personNumber, paymentDocument_Id, null, isTrackerEnabled);
        }

        /// <summary>
        /// Сохранение операции и всех привязанных документов в контексте с перерасчетом статусов спецпродукции (без checkPayments)
        /// </summary>
        /// <param name="operation">Операция</param>
        /// <param name="inspector_Id">Id сотрудника</param>
        /// <param name="isEdit">true - создание, false - редактирование</param>
        /// <param name="checkPayments">true - автоматическая привязка платежей, false - нет</param>
        /// <param name="errorMessage">Ошибка, написанная в транзакции</param>
        public void SaveWithDelegate(T operation, long inspector_Id, bool isEdit, bool checkPayments, out string errorMessage,
            long personNumber, long? paymentDocument_Id, SimpleEventHandler execBeforeSave, bool isTrackerEnabled = true)
        {
            var fakeStateList = new List<SpecialDocumentState>();
            try
            {
                // Tracking is switched off only while states are recalculated; it is switched back
                // on before SaveChanges.
                if (!isTrackerEnabled)
                {
                    _unitOfWork.TrackerEnabled(false);
                }
                // SaveWithStates can throw before returning; fakeStateList then stays empty,
                // because that method detaches its own states.
                fakeStateList = SaveWithStates(operation, inspector_Id, isEdit, checkPayments, out errorMessage,
                    personNumber, paymentDocument_Id);
                if (!isTrackerEnabled)
                {
                    _unitOfWork.TrackerEnabled(true);
                }
                if (execBeforeSave != null)
                {
                    // The callback runs after recalculation and before the commit, so its changes
                    // are saved in the same SaveChanges.
                    execBeforeSave();
                }
                // Сохраняем документ
                _unitOfWork.SaveChanges();
            }
            finally
            {
                // Detaching runs whether or not the save succeeded, and with the same tracker
                // setting used during recalculation.
                if (!isTrackerEnabled)
                {
                    _unitOfWork.TrackerEnabled(false);
                }
                foreach (SpecialDocumentState s in fakeStateList)
                {
                    _unitOfWork.Detach(s);
                }
                if (!isTrackerEnabled)
                {
                    _unitOfWork.TrackerEnabled(true);
                }
            }
        }

        /// <summary>
        /// Сохранение операции и всех привязанных документов в контексте с перерасчетом статусов спецпродукции
        /// </summary>
        /// <param name="operation">Операция</param>
        /// <param name="inspector_Id">Id сотрудника</param>
        /// <param name="isEdit">true - создание, false - редактирование</param>
        public virtual void Save(T operation, long inspector_Id, bool isEdit, out string errorMessage,
            long personNumber, long? paymentDocument_Id, long? charge_Id, long? oldCharge_Id, bool isTrackerEnabled = true)
        {
            SaveWithDelegate(operation, inspector_Id, isEdit, out errorMessage, personNumber, paymentDocument_Id, charge_Id, oldCharge_Id, null, isTrackerEnabled);
        }

        /// <summary>
        /// Сохранение операции и всех привязанных документов в контексте с перерасчетом статусов спецпродукции
        /// </summary>
        /// <param name="operation">Операция</param>
        /// <param name="inspector_Id">Id сотрудника</param>
        /// <param name="isEdit">true - создание, false - редактирование</param>
        public void SaveWithDelegate(T operation, long inspector_Id, bool isEdit, out string errorMessage,
            long personNumber, long? paymentDocument_Id, long? charge_Id, long? oldCharge_Id, SimpleEventHandler execBeforeSave, bool isTrackerEnabled = true)
        {
            if (operation != null)
            {
                // Operations dated before this fixed date are rejected before any state or payment
                // work starts.
                if (operation.OperationDate < new DateTime(1958, 4, 18))
                {
                    throw new ApplicationException("Дата операции не может быть меньше 18.04.1958.");
                }
            }
            // Сохраняем документ
            SaveWithDelegate(operation, inspector_Id, isEdit, true, out errorMessage,
                    personNumber, paymentDocument_Id, execBeforeSave, isTrackerEnabled);
            // Charges are processed after the first SaveChanges, so a new operation already has
            // its database Id. The second SaveChanges commits the charge changes.
            BeforeSaveOperation(charge_Id, oldCharge_Id, operation.Id);
            _unitOfWork.SaveChanges();
        }

        /// <summary>
        /// Сохранение операции в контексте с перерасчетом статусов спецпродукции (без checkPayments)
        /// </summary>
        /// <param name="operation">Операция</param>
        /// <param name="inspector_Id">Id сотрудника</param>
        /// <param name="isEdit">true - создание, false - редактирование</param>
        public virtual void SaveWithoutPayment(T operation, long inspector_Id, bool isEdit,
            out string errorMessage, long personNumber)
        {
            // Сохраняем документ
            Save(operation, inspector_Id, isEdit, false, out errorMessage,
                personNumber, null, true);
            // Save has already committed, so this call only persists changes made after it.
            _unitOfWork.SaveChanges();
        }

        /// <summary>
        /// Сохранение нескольких операций в контексте с перерасчетом статусов спецпродукции
        /// </summary>
        /// <param name="operation">Операция</param>
        /// <param name="inspector_Id">Id сотрудника</param>
        /// <param name="isEdit">true - создание, false - редактирование</param>
        public virtual void Save(List<T> operation, long inspector_Id, bool isEdit, out string errorMessage, long personNumber, long? paymentDocument_Id)
        {
            var fakeStateList = new List<SpecialDocumentState>();
            try
            {
                var message = "";
                // All operations share one unit of work and are committed by one SaveChanges. A
                // failure in any of them means nothing is saved.
                foreach (var item in operation)
                {
                    fakeStateList.AddRange(SaveWithStates(item, inspector_Id, isEdit, true, out message, personNumber, paymentDocument_Id));
                }
                // Each call overwrites the message, so only the last operation's message is
                // returned.
                errorMessage = message;
                _unitOfWork.SaveChanges();
            }
            finally
            {
                foreach (SpecialDocumentState s in fakeStateList)
                {
                    _unitOfWork.Detach(s);
                }
            }
        }
    }
}
