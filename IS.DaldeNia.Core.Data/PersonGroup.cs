using IS.DaldeNia.Platform.Core.Data.Consts;

namespace IS.DaldeNia.Platform.Core.Data
{
    /// <summary>
    /// A group of persons in the list of groups, with its parent group; the constants are the
    /// groups of persons taking part in an administrative case.
    /// </summary>
    public class PersonGroup
    {
        public const long Official = 1;
        public const long Individual = 2;
        public const long Companion = 3;
        public const long Lawyer = 4;

        public PersonGroup(PersonGroupType type, string name)
        {
            Type = type;
            Name = name;
        }

        public PersonGroup(PersonGroupType type, PersonGroupType parent, string name)
            : this(type, name)
        {
            Parent = parent;
        }

        public long Id { get; set; }

        public PersonGroupType Type { get; set; }

        public PersonGroupType? Parent { get; set; }

        public string Name { get; set; }
    }
}
