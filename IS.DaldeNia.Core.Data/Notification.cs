using System;

namespace IS.DaldeNia.Platform.Core.Data
{
    /// <summary>
    /// A notice to one inspector; a reply names its parent notice.
    /// </summary>
    public class Notification : DomainObject
    {
        public string Text { get; set; }

        public DateTime CreationDate { get; set; }

        public bool IsRead { get; set; }

        /// <summary>
        /// The type of grouping the notice falls under.
        /// </summary>
        public string Type { get; set; }

        public long Inspector_Id { get; set; }

        public long NotificationType_Id { get; set; }

        public long? Inspectorate_Id { get; set; }

        public long? InspectorSent_Id { get; set; }

        public long? NotificationParent_Id { get; set; }
    }
}
