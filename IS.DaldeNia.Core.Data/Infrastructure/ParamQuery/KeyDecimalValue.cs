namespace IS.DaldeNia.Platform.Core.Data.Infrastructure.ParamQuery
{
    /// <summary>
    /// A named total of a register, also read as a row ([Key], [Value]) from SQL.
    /// </summary>
    public class KeyDecimalValue
    {
        public string Key { get; set; }

        public decimal Value { get; set; }

        public KeyDecimalValue()
        {
        }

        public KeyDecimalValue(string key, decimal value)
        {
            Key = key;
            Value = value;
        }
    }
}
