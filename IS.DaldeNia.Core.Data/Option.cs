namespace IS.DaldeNia.Platform.Core.Data
{
    public class Option : DomainObject
    {
    }
}
