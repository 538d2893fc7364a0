/*
 * Stores and reads USMTInformationMessage rows through Entity Framework: lookups by message,
 * parent, object or PGU id, lists of unsent messages, and raw SQL over USMTInformationMessageSet.
 * Each Create* method builds the message content with PlatformUSMTQueryInfo and a readable
 * queryText from its inputs. It then passes both, with a fixed or caller-given event type, to
 * CreateQueryBasicFields. That method fills in the inspector and inspectorate, marks the row
 * unsent, adds it and saves at once, so every Create* call persists exactly one row. AckUpdate
 * later writes result text onto the rows whose ParentId matches acknowledged ids.
 */
namespace IS.DaldeNia.Platform.DAL.Common
{
    using System;
    using System.Collections.Generic;
    using System.Data.Entity;
    using System.Linq;
    using IS.DaldeNia.Platform.Core.Data;

    /// <summary>
    /// DAO для IS.DaldeNia.Platform.Core.Data.USMTInformationMessage.
    /// </summary>
    public class PlatformUSMTInformationMessageDAO : AbstractDAO<USMTInformationMessage>
    {
        /// <summary>
        /// Initializes a new instance of the PlatformUSMTInformationMessageDAO class.
        /// </summary>
        public PlatformUSMTInformationMessageDAO(UnitOfWorkBase context) : base(context)
        {
        }

        /// <summary>
        /// View всех USMTInformationMessage.
        /// </summary>
        protected override IQueryable<USMTInformationMessage> DbSetView
        {
            get 
            {
                // Eager-loads the event type, inspector and inspectorate with each message. The
                // lookup methods in this class query DbSet directly, so they do not get these
                // includes.
                return DbSet
                    .Include(x => x.TypeEvent)
                    .Include(x => x.Inspector)
                    .Include(x => x.Inspectorate);
            }
        }

        /// <summary>
        /// Поиск сообщения по messageId.
        /// </summary>
        public USMTInformationMessage GetByMessageId(Guid id)
        {
            // Returns null when nothing matches. There is no ordering, so if several rows share
            // the MessageId, which one comes back is not defined.
            return DbSet.FirstOrDefault(x => x.MessageId == id);
        }

        /// <summary>
        /// Поиск сообщения по объекту.
        /// </summary>
        public USMTInformationMessage GetByObjectId(long? objectid, long? eventType)
        {
            // When several rows match the object and event type, OrderByDescending on CreatedOn
            // makes the most recently created one win.
            return DbSet.Where(x => x.USMTObject_Id == objectid && x.EventType_Id == eventType).OrderByDescending(x => x.CreatedOn).FirstOrDefault();
        }

        /// <summary>
        /// Поиск сообщения по идентификатору.
        /// </summary>
        public USMTInformationMessage GetByPguId(string id)
        {
            // Like the object lookup, this picks the newest row by CreatedOn among those with the
            // same PguId, or null if there are none.
            return DbSet.Where(x => x.PguId == id).OrderByDescending(y => y.CreatedOn).FirstOrDefault();
        }

        /// <summary>
        /// Поиск сообщения по parentId.
        /// </summary>
        public USMTInformationMessage GetByParentId(Guid id)
        {
            // Returns the first row with this ParentId, or null. As with the MessageId lookup, no
            // ordering is applied.
            return DbSet.FirstOrDefault(x => x.ParentId == id);
        }

        /// <summary>
        /// Получение xml ответа по MessageId.
        /// </summary>
        public string GetResultXmlById(Guid id)
        {
            // If no message has this MessageId, null is returned.
            USMTInformationMessage message = DbSet.FirstOrDefault(x => x.MessageId == id);
            // If a message is found but ResultXml is unset, the result is the same null as for a
            // missing message, so callers cannot tell the two apart.
            return message != null ? message.ResultXml : null;
        }

        /// <summary>
        /// Получить необработанные сообщения.
        /// </summary>
        public List<USMTInformationMessage> GetAllNotSent()
        {
            // Rows created by CreateQueryBasicFields start with IsSent false, so every freshly
            // created query appears here until something sets the flag.
            return DbSet.Where(x => x.IsSent == false).ToList();
        }

        /// <summary>
        /// Получить необработанные сообщения.
        /// </summary>
        public List<USMTInformationMessage> GetAllNotSent(long? typeId)
        {
            // Same as the overload above, but also drops messages whose event type equals typeId.
            return DbSet.Where(x => x.IsSent == false && x.EventType_Id != typeId).ToList();
        }

        /// <summary>
        /// Получить запись информационного сообщения по тестированию.
        /// </summary>
        public List<USMTInformationMessage> GetInformationMessageExamineeExam(string examineeExamId)
        {
            // The examineeExamId string is handed to ExecuteQuery as the single argument for {0}.
            return _unitOfWork.ExecuteQuery<USMTInformationMessage>("SELECT * FROM USMTInformationMessageSet WHERE ExamineeExamId IN ({0})", examineeExamId).ToList();
        }

        /// <summary>
        /// Создание запроса в ПСМ и ВУ.
        /// </summary>
        public USMTInformationMessage CreateQueryPSM(List<string> list, DateTime date, string[] blockName,
            string pguId = null, long? inspectorId = null, long? inspectorateId = null, byte? regionCode = null)
        {
            // list[0] is the series and list[1] the number; both are also read below, so list
            // needs at least two entries.
            string content = new PlatformUSMTQueryInfo().AddQueryPSM(list, date, blockName);
            // The symbols line is added only when list holds exactly three entries and the third
            // is non-null. With two entries, or a null third entry, the last placeholder becomes
            // an empty string. The date is written as dd.MM.yyyy.
            string queryText = string.Format("Серия: {0}\r\nНомер: {1}\r\nДата выдачи: {2}\r\n{3}",
                list[0], list[1], string.Format("{0:dd.MM.yyyy}", date), list.Count == 3 && list[2] != null ? "Символы: " + list[2] : "");
            // Stored as event type 1. pguId, inspectorId, inspectorateId and regionCode are passed
            // through; isAuto is false, so inspectorId or Current supplies the inspector.
            return CreateQueryBasicFields(content, queryText, 1, false, null, null, null, inspectorId, inspectorateId, regionCode, pguId);
        }

        /// <summary>
        /// Создание запроса в ЕД о владельцах.
        /// </summary>
        public USMTInformationMessage CreateQueryPerson(List<string> list, DateTime edBidthdate, DateTime? date, bool dateSpecified, 
            string pguId = null, long? onLineId = null, long? inspectorId = null, long? inspectorateId = null, byte? regionCode = null)
        {
            // list[0] to list[2] are always indexed below, so list needs at least three entries
            // even when the patronymic in list[2] is null.
            string content = new PlatformUSMTQueryInfo().AddQueryPerson(list, edBidthdate, date, dateSpecified);
            // The patronymic segment is added to the format string itself only when list[2] is
            // non-null; otherwise {2} is absent and its argument goes unused. Entries 3 to 5 and
            // the issue date each add a line only when present. Example: three entries, a null
            // list[2] and dateSpecified false produce just surname, first name and birth date
            // lines.
            string queryText = string.Format("Фамилия: {0}\r\nИмя: {1}\r\n" + (list[2] != null ? "Отчество: {2}\r\n" : "") +
                "Дата рождения: {3}{4}{5}{6}{7}", list[0], list[1], list[2], string.Format("{0:dd.MM.yyyy}", edBidthdate), list.Count > 3 && list[3] != null ? 
                "\r\nИНН: " + list[3] : "", list.Count > 4 && list[4] != null ? "\r\nДокумент:\r\n\tСерия: " + list[4] : "",
                list.Count > 5 && list[5] != null ? "\r\n\tНомер: " + list[5] : "", dateSpecified ? "\r\n\tДата выдачи: " + string.Format("{0:dd.MM.yyyy}", date) : "");
            // Stored as event type 4. This is the only builder that passes onLineId, which becomes
            // WorkOnLine_Id.
            return CreateQueryBasicFields(content, queryText, 4, false, null, onLineId, null, inspectorId, inspectorateId, regionCode, pguId);
        }

        /// <summary>
        /// Создание запроса в ЕД о ТС по ГРЗ.
        /// </summary>
        public USMTInformationMessage CreateQueryGRZ(List<string> list, string[] blockName, long eventType)
        {
            string content = string.Empty;
            string queryText = string.Empty;

            // Event type 3 builds technical-inspection content. Any other value uses the
            // plate-number builder, and that value is still stored as the event type.
            if (eventType == 3)
            {
                content = new PlatformUSMTQueryInfo().AddQueryTechnicalInspection(list);
            }
            else
            {
                content = new PlatformUSMTQueryInfo().AddQueryGRZ(list, blockName);
            }

            // The readable text is the same in both branches and reads list[0] to list[2], so list
            // needs at least three entries.
            queryText = string.Format("Серия: {0}\r\nНомер: {1}\r\nКод региона: {2}", list[0], list[1], list[2]);

            // The caller's eventType is stored unchanged, for example 3 for the inspection branch.
            return CreateQueryBasicFields(content, queryText, eventType);
        }

        /// <summary>
        /// Создание запроса в ЕД по идентификационному номеру ТС + год выпуска.
        /// </summary>
        public USMTInformationMessage CreateQueryNumberedAggregates(List<string> list, string[] blockName, int year)
        {
            string content = new PlatformUSMTQueryInfo().AddQueryNumberedAggregates(year, list, blockName);
            // A null engine number or model leaves an empty line rather than dropping it; list
            // needs at least three entries.
            string queryText = string.Format("Год выпуска: {0}\r\nVIN: {1}\r\n{2}\r\n{3}", year, list[0],
                list[1] != null ? "Номер двигателя: " + list[1] : "", list[2] != null ? "Модель ТС: " + list[2] : "");
            // Stored as event type 2.
            return CreateQueryBasicFields(content, queryText, 2);
        }

        /// <summary>
        /// Создание запроса в ЕД по спецпродукции.
        /// </summary>
        public USMTInformationMessage CreateQuerySpecialProducts(List<string> list, bool regionCode, string type)
        {
            string content = new PlatformUSMTQueryInfo().AddQuerySpecialProducts(list);
            // regionCode only decides whether the region line is in the format string. list[3] is
            // evaluated as an argument either way, so list needs at least four entries.
            string queryText = string.Format("Тип спецпродукции: {0}\r\nСерия: {1}\r\nНомер: {2}\r\n" +
                (regionCode ? "Код региона: {3}" : ""), type, list[0], list[1], list[3]);

            // Stored as event type 7.
            return CreateQueryBasicFields(content, queryText, 7);
        }

        /// <summary>
        /// Создание запроса в ЕД по юр. и физ. лицу.
        /// </summary>
        public USMTInformationMessage CreateQueryJurAndPhyPerson(List<string> list, DateTime bidthDate, string sortField, long eventType)
        {
            string content = string.Empty;
            string queryText = string.Empty;

            // Event type 5 selects the natural-person content and text; any other value selects
            // the legal-entity branch but keeps that value as the event type.
            if (eventType == 5)
            {
                content = new PlatformUSMTQueryInfo().AddQueryPhyPerson(list, bidthDate, sortField);
                // list[0] is the owner and the birth date is written dd.MM.yyyy. The certificate
                // series and number lines appear only when list[1] and list[2] are non-null.
                queryText = string.Format("Владелец: {0}\r\nДата рождения: {1}{2}{3}", list[0], string.Format("{0:dd.MM.yyyy}", bidthDate), list[1] != null ?
                    "\r\nУдостоверение:\r\n\tСерия: " + list[1] : "", list[2] != null ? "\r\n\tНомер: " + list[2] : "");
            }
            else
            {
                content = new PlatformUSMTQueryInfo().AddQueryJurPerson(list, sortField);
                // OGRN and INN are always printed. The KPP and ORG lines appear only when list[2]
                // and list[3] are non-null, so this branch needs at least four entries.
                queryText = string.Format("ОГРН: {0}\r\nИНН: {1}{2}{3}", list[0], list[1], list[2] != null ?
                    "\r\nКПП: " + list[2] : "", list[3] != null ? "\r\nОРГ: " + list[3] : "");
            }

            return CreateQueryBasicFields(content, queryText, eventType);
        }

        /// <summary>
        /// Создание запроса удаления из реестра.
        /// </summary>
        public USMTInformationMessage CreateDeletedRecord(USMTDeletedRecords records, bool isAuto = false)
        {
            // NumRegion and DeletionDate are read with .Value, so both must be set or an
            // InvalidOperationException is thrown before anything is saved.
            string content = new PlatformUSMTQueryInfo().DeletedRecords(records.NumDocRegional.ToString(), records.NumDocAdditional, 
                records.NumRegion.Value, records.DeletionDate.Value, records.DeletionCause);
            string queryText = string.Format("Номер заголовка документа региональный: {0}\r\nНомер заголовка документа дополнительный: {1}\r\n" +
                "Номер региона: {2}\r\nДата удаления: {3}\r\nПричина удаления: {4}", records.NumDocRegional.ToString(), records.NumDocAdditional,
                records.NumRegion.Value, string.Format("{0:dd.MM.yyyy}", records.DeletionDate.Value), records.DeletionCause);

            // Stored as event type 11. The records entity is linked to the message, and isAuto
            // decides whether an inspector is recorded.
            return CreateQueryBasicFields(content, queryText, 11, isAuto, records);
        }

        /// <summary>
        /// Создание запроса РПСМ об отсутствующих документах.
        /// </summary>
        public USMTInformationMessage CreateUnavailableDocument(USMTUnavailableDocuments item)
        {
            // Photocopies are fetched by the literal object type name plus item.Id, so the name
            // must match the one they were stored under.
            List<Photocopy> photocopies = new PhotocopyDAO(_unitOfWork).GetByObjectTypeAndId("USMTUnavailableDocument", item.Id);
            string content = new PlatformUSMTQueryInfo().UnavailableDocument(item, photocopies);
            // ClaimLossDate must have a value. Its Date part is formatted with the default
            // DateTime format of the current culture, not dd.MM.yyyy as in the query builders
            // above.
            string queryText = String.Format("Дата хищения: {0}{1}Наименование вида спецпродукции документа: {2}{3}",
                item.ClaimLossDate.Value.Date, Environment.NewLine, item.DocumentSpecialProductType, Environment.NewLine) +
                "Серия документа: " + item.DocumentSeries + Environment.NewLine + "Номер документа: " + item.DocumentNumber;

            // Stored as event type 21, with item.Id saved as USMTObject_Id so the message can be
            // found again through GetByObjectId.
            return CreateQueryBasicFields(content, queryText, 21, false, null, null, item.Id);
        }

        /// <summary>
        /// Создание запроса РПСМ о хищении или списании специального документа.
        /// </summary>
        public USMTInformationMessage CreateWrittenOrStealingSpecialDocument(USMTWrittenOrStealingSpecialDocument item)
        {
            // Same pattern as the unavailable-document request, with its own object type name for
            // the photocopy lookup.
            List<Photocopy> photocopies = new PhotocopyDAO(_unitOfWork).GetByObjectTypeAndId("USMTWrittenOrStealingSpecialDocument", item.Id);
            string content = new PlatformUSMTQueryInfo().USMTWrittenOrStealingSpecialDocument(item, photocopies);
            string queryText = String.Format("Дата хищения: {0}{1}Наименование вида спецпродукции документа: {2}{3}",
                item.ClaimLossDate.Value.Date, Environment.NewLine, item.BlankSpecialProductType, Environment.NewLine) +
                "Серия бланка: " + item.BlankSeries + Environment.NewLine + "Начальный номер бланка: " + item.BlankNumberStart +
                Environment.NewLine + "Конечный номер бланка: " + item.BlankNumberEnd;

            // Stored as event type 20, with item.Id as USMTObject_Id.
            return CreateQueryBasicFields(content, queryText, 20, false, null, null, item.Id);
        }

        /// <summary>
        /// Создание запроса РПСМ об ограничениях УРТС - Отзыв (Наложение) ограничений в прохождении ТО.
        /// </summary>
        public USMTInformationMessage CreateCarRestrictionAboutRegistration(USMTCarRestrictionAboutRegistration item)
        {
            // Photocopies are looked up under this entity's own object type name.
            List<Photocopy> photocopies = new PhotocopyDAO(_unitOfWork).GetByObjectTypeAndId("USMTCarRestrictionAboutRegistration", item.Id);
            string content = new PlatformUSMTQueryInfo().USMTCarRestrictionAboutRegistration(item, photocopies);
            // ClaimLossDate must have a value. The text is built from two concatenated format
            // strings: vehicle type and date first, then model, year and passport series and
            // number.
            string queryText = String.Format("Дата хищения: {0}{1}Наименование машины: {2}{3}",
                item.ClaimLossDate.Value.Date, Environment.NewLine, item.VehicleType, Environment.NewLine) +
                String.Format("Марка машины: {0}{1}Год выпуска: {2}{3}Серия ПСМ: {4}{5}Номер ПСМ: {6}",
                item.VehicleModel, Environment.NewLine, item.VehicleProductionYear, Environment.NewLine, 
                item.PassportSeries, Environment.NewLine, item.PassportNumber);

            // Stored as event type 19, with item.Id as USMTObject_Id.
            return CreateQueryBasicFields(content, queryText, 19, false, null, null, item.Id);
        }

        /// <summary>
        /// Создание запроса РПСМ: Исключение данных из реестра.
        /// </summary>
        public USMTInformationMessage CreateExcludeDateFromTheRegistry(USMTExcludeDateFromTheRegistry item)
        {
            string content = string.Empty;
            long? e = null;
            // Type chooses the photocopy object name, the content builder and the event type: 1
            // gives 22, 2 gives 23 and 3 gives 24.
            if (item.Type == 1)
            {
                List<Photocopy> photocopies = new PhotocopyDAO(_unitOfWork).GetByObjectTypeAndId("USMTExcludeCarRestrictionAboutRegistration", item.Id);
                e = 22;
                content = new PlatformUSMTQueryInfo().ExcludeUSMTCarRestrictionAboutRegistration(item, photocopies);
            }
            else if (item.Type == 2)
            {
                List<Photocopy> photocopies = new PhotocopyDAO(_unitOfWork).GetByObjectTypeAndId("USMTExcludeWrittenOrStealingSpecialDocument", item.Id);
                e = 23;
                content = new PlatformUSMTQueryInfo().ExcludeUSMTWrittenOrStealingSpecialDocument(item, photocopies);
            }
            else if (item.Type == 3)
            {
                List<Photocopy> photocopies = new PhotocopyDAO(_unitOfWork).GetByObjectTypeAndId("USMTExcludeUnavailableDocument", item.Id);
                e = 24;
                content = new PlatformUSMTQueryInfo().ExcludeUSMTUnavailableDocument(item, photocopies);
            }


            string queryText = String.Format("Номер заявки о включении данных в реестр: {0}{1}Дата, когда найдено: {2}{3}",
                item.ClaimNumber, Environment.NewLine, item.ClaimFoundDate.Value.Date, Environment.NewLine) +
                "Наименование органа, кто нашел: " + item.ClaimFoundWhom + Environment.NewLine + 
                "Причина исключения данных из реестра: " + item.ClaimStatus;

            // Type must be 1, 2 or 3. For any other value e stays null and e.Value throws
            // InvalidOperationException, so no row is saved.
            return CreateQueryBasicFields(content, queryText, e.Value, false, null, null, item.Id);
        }

        /// <summary>
        /// Создание запроса с датами.
        /// </summary>
        public USMTInformationMessage CreateQueryStartAndEndDate(DateTime? startDate, DateTime endDate, long eventType)
        {
            string content = string.Empty;
            string queryText = string.Empty;

            // Only event types 12, 13, 14, 17 and 18 have a content builder. Any other value
            // leaves content as an empty string, but a row is still created with that event type.
            if (eventType == 12)
            {
                content = new PlatformUSMTQueryInfo().AddRegistrationLimit(startDate, endDate);
            }
            else if (eventType == 13)
            {
                content = new PlatformUSMTQueryInfo().AddWrittenOffSpecDoc(startDate, endDate);
            }
            else if (eventType == 14)
            {
                content = new PlatformUSMTQueryInfo().AddInvalidDocuments(startDate, endDate);
            }
            else if (eventType == 17)
            {
                content = new PlatformUSMTQueryInfo().AddIssuedPSM(startDate, endDate);
            }
            else if (eventType == 18)
            {
                content = new PlatformUSMTQueryInfo().AddRecyclingTax(startDate, endDate);
            }

            // Both dates use the default DateTime format of the current culture. A null startDate
            // is formatted as an empty string.
            queryText = string.Format("Дата начала периода: {0}\r\nДата конца периода: {1}", startDate, endDate);

            return CreateQueryBasicFields(content, queryText, eventType);
        }

        /// <summary>
        /// Создание запроса РПСМ о статусе заявки.
        /// </summary>
        public USMTInformationMessage CreateQueryStatusClaim(int number)
        {
            string content = new PlatformUSMTQueryInfo().AddStatusClaim(number);
            string queryText = string.Format("Номер заявки: {0}", number);

            // Stored as event type 15.
            return CreateQueryBasicFields(content, queryText, 15);
        }

        /// <summary>
        /// Метод, который создает новый запрос.
        /// </summary>
        public USMTInformationMessage CreateQueryBasicFields(string content, string queryText, long eventType, bool isAuto = false, 
            USMTDeletedRecords records = null, long? onLineId = null, long? usmtObjectId = null, long? inspectorId = null,
            long? inspectorateId = null, byte? regionCode = null, string pguId = null)
        {
            USMTInformationMessage newMessage = new USMTInformationMessage();
            newMessage.CreatedOn = DateTime.Now;
            // An automatic request never records an inspector. Otherwise an explicit inspectorId
            // takes priority over Current.Inspector_Id.
            newMessage.Inspector_Id = isAuto ? default(long?) : inspectorId.HasValue ? inspectorId : Current.Inspector_Id;
            // For non-automatic requests, an explicit inspectorateId takes priority over
            // Current.Inspectorate_Id. For automatic ones, the inspectorate comes from
            // GetZeroInspectorate for regionCode, whose result must not be null because its Id is
            // read.
            newMessage.Inspectorate_Id = !isAuto ? inspectorateId.HasValue ? inspectorateId : Current.Inspectorate_Id :
                new InspectorateDAO(_unitOfWork).GetZeroInspectorate(regionCode).Id;
            newMessage.IsSent = false;
            newMessage.EventType_Id = eventType;
            newMessage.Content = content;
            newMessage.QueryText = queryText;
            newMessage.WorkOnLine_Id = onLineId;
            newMessage.USMTObject_Id = usmtObjectId;
            newMessage.PguId = pguId;

            // Setting both the navigation property and the foreign key ties the message to the
            // deletion record within the same SaveChanges.
            if (records != null)
            {
                newMessage.USMTDeletedRecords = records;
                newMessage.USMTDeletedRecords_Id = records.Id;
            }

            _unitOfWork.DbSet<USMTInformationMessage>().Add(newMessage);
            // Saving here, rather than leaving it to the caller, means each Create* call commits
            // its row, along with any other pending changes in the same unit of work.
            _unitOfWork.SaveChanges();
            return newMessage;
        }

        /// <summary>
        /// Получаем отдельные групповые объекты для повторных сообщений.
        /// </summary>
        public List<Guid> GetGuidGroupInformationMessageI01()
        {
            // Returns each MessageId once among event type 8 rows not yet tied to an object. The
            // I02 and I03 variants below differ only in event type, 9 and 10.
            return _unitOfWork.ExecuteQuery<Guid>("SELECT MessageId FROM USMTInformationMessageSet WHERE EventType_Id = 8 AND USMTObject_Id IS NULL GROUP BY MessageId").ToList();
        }

        /// <summary>
        /// Проверям что все сообщения группы имеют значение USMTObject_Id <> null
        /// </summary>
        public USMTInformationMessage CheckIsNullObjectIdForGroup(Guid messageId)
        {
            // Returns any row of the group that already has an object id, or null when none does,
            // so null means every row in the group still lacks USMTObject_Id.
            return DbSet.FirstOrDefault(x => x.MessageId == messageId && x.USMTObject_Id != null);
        }

        /// <summary>
        /// Поиск по messageId.
        /// </summary>
        public List<USMTInformationMessage> GetByMessageIdAndObjectIdNull(Guid id)
        {
            // Lists the rows of one message group that are still not linked to an object.
            return DbSet.Where(x => x.MessageId == id && x.USMTObject_Id == null).ToList();
        }

        /// <summary>
        /// Получаем отдельные групповые объекты для повторных сообщений.
        /// </summary>
        public List<Guid> GetGuidGroupInformationMessageI03()
        {
            // Same grouping query for event type 10.
            return _unitOfWork.ExecuteQuery<Guid>("SELECT MessageId FROM USMTInformationMessageSet WHERE EventType_Id = 10 AND USMTObject_Id IS NULL GROUP BY MessageId").ToList();
        }

        /// <summary>
        /// Получаем отдельные групповые объекты для повторных сообщений.
        /// </summary>
        public List<Guid> GetGuidGroupInformationMessageI02()
        {
            // Same grouping query for event type 9.
            return _unitOfWork.ExecuteQuery<Guid>("SELECT MessageId FROM USMTInformationMessageSet WHERE EventType_Id = 9 AND USMTObject_Id IS NULL GROUP BY MessageId").ToList();
        }

        /// <summary>
        /// Обновление необработанных сообщений.
        /// </summary>
        public void AckUpdate(string resultText, List<string> messageAckId)
        {
            // Rows whose ResultEventType is one of these codes are left untouched by the update
            // below.
            string arrayType = "'R01', 'R02', 'R03', 'R04', 'R05', 'R06'";
            // resultText fills both {0} and {1}, so ResultText and ResultShortText receive the
            // same value. The id parameters start at index 2.
            List<object> parameters = new List<object> { resultText, resultText };
            List<string> placeholders = new List<string>();
            foreach (string ackId in messageAckId)
            {
                Guid parentId;
                // Null or unparsable ids are skipped. Whitespace is trimmed first, then single
                // quotes, so " 'guid' " parses as guid.
                if (ackId != null && Guid.TryParse(ackId.Trim().Trim('\''), out parentId))
                {
                    // Each placeholder is numbered by the list size before its value is added.
                    // Example: two valid ids give {2} and {3}, matching their positions in
                    // parameters.
                    placeholders.Add("{" + parameters.Count + "}");
                    parameters.Add(parentId);
                }
            }

            // With no valid ids, the IN list would be empty, so the method returns without running
            // a command.
            if (placeholders.Count == 0)
            {
                return;
            }

            // Only the placeholder names are put into the SQL text. The parsed Guid values and the
            // result text travel in the parameters array.
            _unitOfWork.ExecuteCommand("UPDATE [dbo].[USMTInformationMessageSet] SET ResultText = {0}, ResultShortText = {1} WHERE ParentId IN (" + string.Join(",", placeholders) + ") AND ResultEventType NOT IN(" + arrayType + ")", parameters.ToArray());
        }
    }
}
