/*
 * Gives NotificationType entities the shared AbstractDAO data access, with no additions.
 */
using IS.DaldeNia.Platform.Core.Data;

namespace IS.DaldeNia.Platform.DAL.Common
{
    public class NotificationTypeDAO : AbstractDAO<NotificationType>
    {
        public NotificationTypeDAO(UnitOfWorkBase context)
            : base(context)
        {
        }
    }
}
