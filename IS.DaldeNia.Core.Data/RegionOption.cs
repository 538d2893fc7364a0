/*
 * Holds a region-wide setting value as text, typed by an OptionType. Unlike Option, it has no
 * inspectorate link.
 */
namespace IS.DaldeNia.Platform.Core.Data
{
    /// <summary>
    /// A region-wide setting.
    /// </summary>
    public class RegionOption : DomainObject
    {
        public long OptionType_Id { get; set; }

        public OptionType OptionType { get; set; }

        public string ValueData { get; set; }
    }
}
