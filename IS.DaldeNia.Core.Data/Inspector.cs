using System.Collections.Generic;

namespace IS.DaldeNia.Platform.Core.Data
{
    /// <summary>
    /// A user of the register: an inspector of an inspectorate.
    /// </summary>
    public class Inspector : DomainObject
    {
        public string Login { get; set; }

        public bool? IsAllowAlwaysCreateOperation { get; set; }

        /// <summary>
        /// The password as Encoder.DESEncrypt gives it.
        /// </summary>
        public string Password { get; set; }

        public string Surname { get; set; }

        public string Firstname { get; set; }

        public string Middlename { get; set; }

        public string Post { get; set; }

        public bool IsAdministrator { get; set; }

        public string License { get; set; }

        public long? Inspectorate_Id { get; set; }

        public Inspectorate Inspectorate { get; set; }

        public string FullName { get; set; }

        public long? OKPDTR_Id { get; set; }

        public OKPDTR OKPDTR { get; set; }

        public ICollection<InspectorRole> InspectorRole { get; set; }
    }
}
