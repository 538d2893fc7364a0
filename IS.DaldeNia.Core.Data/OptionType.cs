namespace IS.DaldeNia.Platform.Core.Data
{
    /// <summary>
    /// A kind of setting; IsRegion marks region-wide settings, DataType how the value reads ("bool", ...).
    /// </summary>
    public class OptionType : DomainObject
    {
        public string DataType { get; set; }

        public bool IsRegion { get; set; }
    }
}
