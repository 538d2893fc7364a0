using System.Collections.Generic;

namespace IS.DaldeNia.Platform.Core.Data
{
    /// <summary>
    /// A role of the register's users; a role may stand under a parent role.
    /// </summary>
    public class Role : DomainObject
    {
        public string Name { get; set; }

        public long? ParentRole_Id { get; set; }

        public Role ParentRole { get; set; }

        public ICollection<Role> ChildRole { get; set; }

        public ICollection<InspectorRole> InspectorRole { get; set; }
    }
}
