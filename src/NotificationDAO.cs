/*
 * Creates per-user notification rows and purges old ones. The inspectorate, admin and
 * inspectorate-code entry points get their recipients from InspectorDAO. They can skip creation
 * when the same text already exists within a day window. They then call the six-argument
 * AddNotification once per recipient, all with one shared creation timestamp. The eight-argument
 * overload creates a single addressed row or reply and returns its id. DeleteOutdatedEntities
 * works through fresh units of work of its own, removing old rows in batches.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using IS.DaldeNia.Platform.Core.Data;
using IS.DaldeNia.Platform.Core.Data.Consts;

namespace IS.DaldeNia.Platform.DAL.Common
{
    public class NotificationDAO : AbstractDAO<Notification>, ICleanableDAO, INotificationDAO
    {
        public NotificationDAO(UnitOfWorkBase context)
            : base(context)
        {
        }

        /// <summary>
        /// Добавить уведомление для всех пользователей инспекции
        /// </summary>
        /// <param name="inspectorateId">код инспекции</param>
        /// <param name="text">текст уведомления</param>
        /// <param name="typeNotificationConst">тип уведомления 1 - важное, 2 - не важное</param>
        /// <param name="typeForGroup">для группировки</param>
        /// <param name="checkDuplicate">проверять дубликаты</param>
        /// <param name="duplicateCheckDays">дни для проверки</param>
        public void AddNotificationForInspectorate(long? inspectorateId, string text, long typeNotificationConst, string typeForGroup, bool checkDuplicate = false, int? duplicateCheckDays = 1, bool isAdmin = false)
        {
            try
            {
                // This exception is thrown inside the try, so callers receive it wrapped by the
                // catch below like any other failure.
                if (!inspectorateId.HasValue)
                    throw new ApplicationException("Для создания уведомления необходимо заполнить поле inspectorateId.");

                var creationDate = DateTime.Now;
                bool isCreate = true;

                if (checkDuplicate)
                {
                    List<Notification> notification = new List<Notification>();
                    if (duplicateCheckDays.HasValue)
                    {
                        // With duplicateCheckDays 1 at 10:00 today, the window starts at 10:00
                        // yesterday; a null value takes the else branch and checks all dates.
                        DateTime dateForCheck = creationDate.AddDays(-duplicateCheckDays.Value);
                        // This windowed check compares text within this inspection office only.
                        notification = _unitOfWork.DbSet<Notification>().Where(x => x.CreationDate >= dateForCheck && x.Text == text && x.Inspectorate_Id == inspectorateId).ToList();
                    }
                    else
                    {
                        notification  = _unitOfWork.DbSet<Notification>().Where(x => x.Text == text && x.Inspectorate_Id == inspectorateId).ToList();
                    }
                    // A single earlier row with the same text, for any user of the inspectorate,
                    // suppresses creation for every recipient.
                    if (notification.Count > 0) isCreate = false;
                }

                if (isCreate)
                {
                    List<Inspector> users;
                    // When isAdmin is set, recipients are only the inspectorate's administrators
                    // instead of all its inspectors.
                    if (!isAdmin)
                    {
                        InspectorDAO inspectorsDAO = new InspectorDAO(_unitOfWork);
                        users = inspectorsDAO.GetByInspectorateId(inspectorateId.Value);
                    }
                    else
                    {
                        InspectorDAO inspectorsDAO = new InspectorDAO(_unitOfWork);
                        users = inspectorsDAO.GetInspectorIsAdmin(inspectorateId.Value);
                    }
                    foreach (var user in users)
                    {
                        // Every row is created with the typeNotificationConst passed in.
                        AddNotification(user.Inspectorate_Id, text, typeNotificationConst, typeForGroup, creationDate, user.Id);
                    }
                }
            }
            catch (Exception exc)
            {
                throw new ApplicationException("Ошибка при создании уведомлений на инспекцию!", exc);
            }
        }

        /// <summary>
        /// Добавить уведомление для всех администраторов
        /// </summary>
        public void AddNotificationForAdmins(string text, string typeForGroup, bool checkDuplicate = false, int duplicateCheckDays = 1, long? type = null)
        {
            try
            {
                var creationDate = DateTime.Now;

                var isCreate = true;

                // A null type falls back to NotificationTypeConst.NotificationImportant.
                if (type == null)
                {
                    type = NotificationTypeConst.NotificationImportant;
                }
                if (checkDuplicate)
                {
                    var dateForCheck = creationDate.AddDays(-duplicateCheckDays);
                    // This duplicate check has no inspectorate filter, so the same text sent
                    // anywhere within the window blocks the broadcast.
                    if (_unitOfWork.DbSet<Notification>().Where(x => x.CreationDate >= dateForCheck && x.Text == text).ToList().Count > 0)
                        isCreate = false;
                }

                if (isCreate)
                {
                    // The parameterless GetInspectorIsAdmin is used, so recipients are not limited
                    // to one inspectorate, and each row takes the admin's own Inspectorate_Id.
                    var administrators = new InspectorDAO(_unitOfWork).GetInspectorIsAdmin();

                    foreach (var admin in administrators)
                    {
                        AddNotification(admin.Inspectorate_Id, text, type.Value, typeForGroup, creationDate, admin.Id);
                    }
                }
            }
            catch (Exception exc)
            {
                throw new ApplicationException("Ошибка при создании уведомлений на инспекцию!", exc);
            }
        }

        public void AddNotification(long? inspectorateId, string text, long typeNotificationConst, string typeForGroup, DateTime creationDate, long inspectorId)
        {
            // When no inspectorate is given, it is taken from the recipient inspector's record.
            if (!inspectorateId.HasValue)
            {
                var insp = new InspectorDAO(_unitOfWork).GetById(inspectorId);
                inspectorateId = insp.Inspectorate_Id;
            }

            // The row comes from Create on a second DAO bound to the same unit of work that is
            // saved below.
            var notification = new NotificationDAO(_unitOfWork).Create();
            notification.Text = text;
            notification.CreationDate = creationDate;
            notification.IsRead = false;
            notification.Inspector_Id = inspectorId;
            notification.NotificationType_Id = typeNotificationConst;
            notification.Inspectorate_Id = inspectorateId;
            notification.Type = typeForGroup;

            // Each call saves on its own, so a broadcast to N recipients performs N saves.
            _unitOfWork.SaveChangesWithoutCheck();
        }

        /// <summary>
        /// Добавить уведомление
        /// </summary>
        /// <param name="inspectorateId">код инспекции</param>
        /// <param name="text">текст уведомления</param>
        /// <param name="typeNotificationConst">тип уведомления 1 - важное, 2 - не важное</param>
        /// <param name="typeForGroup">для группировки</param>
        /// <param name="creationDate">дата создания</param>
        /// <param name="inspectorId">отправитель</param>
        /// <param name="inspectorSentId">инспектор кому адресуется</param>
        /// <param name="notificationParentId">родительское уведомление</param>
        /// <returns></returns>
        public long AddNotification(long inspectorateId, string text, long typeNotificationConst, string typeForGroup, DateTime creationDate, long inspectorId, long? inspectorSentId, long? notificationParentId)
        {
            var notification = new NotificationDAO(_unitOfWork).Create();
            notification.Text = text;
            notification.CreationDate = creationDate;
            // A root message without a parent is stored as already read, while a reply to a parent
            // is stored unread.
            notification.IsRead = (notificationParentId == null);
            notification.Inspector_Id = inspectorId;
            notification.NotificationType_Id = typeNotificationConst;
            notification.Inspectorate_Id = inspectorateId;
            notification.InspectorSent_Id = inspectorSentId;
            notification.NotificationParent_Id = notificationParentId;
            notification.Type = typeForGroup;

            _unitOfWork.SaveChanges();
            // Id is read only after SaveChanges has run.
            return notification.Id;
        }

        public long GetCount()
        {
            // Counts every notification, across all inspectorates and users.
            return _unitOfWork.DbSet<Notification>().Count();
        }

        /// <summary>
        /// age is in days; rows created strictly before the current time minus age days are
        /// removed.
        /// </summary>
        public long DeleteOutdatedEntities(long age)
        {
            DateTime deleteDate = DateTime.Now.AddDays(-age);
            long count = 0;
            while (true)
            {
                // Each batch uses and disposes its own UnitOfWorkPlatform instead of _unitOfWork,
                // so tracked entities do not pile up across batches.
                using (var context = new UnitOfWorkPlatform())
                {
                    var notifyDAO = new NotificationDAO(context);
                    // Batches of 100 repeat until a query returns none: 250 old rows give batches
                    // of 100, 100 and 50, then an empty query ends the loop and 250 is returned.
                    var toDeleteTop = notifyDAO.DbSet.Where(x => x.CreationDate < deleteDate).Take(100).ToList();

                    if (toDeleteTop.Count == 0)
                        break;

                    count += toDeleteTop.Count;

                    foreach (var notify in toDeleteTop)
                    {
                        notifyDAO.DbSet.Remove(notify);
                    }
                    context.SaveChanges();
                }
            }

            return count;
        }

        public void AddNotificationByInspectorateCode(int? inspectorateCode, string text, long typeNotificationConst, string typeForGroup)
        {
            try
            {
                // A null code is ignored: no notification is created and no exception is raised.
                if (inspectorateCode != null)
                {
                    var inspType = new InspectorateDAO(_unitOfWork).GetByCode(inspectorateCode);
                    if (inspType == null)
                        throw new ApplicationException(string.Format("Не найдена инспекция с кодом {0}.", inspectorateCode));

                    // Uses the default options: no duplicate check, and the passed type is
                    // applied to the rows.
                    AddNotificationForInspectorate(inspType.Id, text, typeNotificationConst, typeForGroup);
                }
            }
            catch (Exception exc)
            {
                // Errors from AddNotificationForInspectorate arrive already wrapped by that
                // method, so here they end up nested two levels deep.
                throw new ApplicationException("Ошибка при создании уведомления по коду инспекции!", exc);
            }
        }
    }
}
