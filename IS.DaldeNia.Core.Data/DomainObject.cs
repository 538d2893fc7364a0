namespace IS.DaldeNia.Platform.Core.Data
{
    /// <summary>
    /// Base of every entity: a row with a bigint key.
    /// </summary>
    public abstract class DomainObject
    {
        public long Id { get; set; }

        /// <summary>
        /// A person number: region, inspectorate and workplace codes (three digits each), then a nine-digit sequence.
        /// </summary>
        public static long GetNumber(byte regionCode, int inspectorateCode, int workplaceCode, long sequence)
        {
            return ((regionCode * 1000L + inspectorateCode) * 1000L + workplaceCode) * 1000000000L + sequence;
        }
    }
}
