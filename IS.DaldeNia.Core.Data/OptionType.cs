namespace IS.DaldeNia.Platform.Core.Data
{
    public class OptionType : DomainObject
    {
    }
}
