namespace IS.DaldeNia.Platform.Core.Data
{
    /// <summary>
    /// A setting of an inspectorate; Inspectorate_Id null is the default for all.
    /// </summary>
    public class Option : DomainObject
    {
        public long? Inspectorate_Id { get; set; }

        public long OptionType_Id { get; set; }

        public OptionType OptionType { get; set; }

        public string ValueData { get; set; }
    }
}
