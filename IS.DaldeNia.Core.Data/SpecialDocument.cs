namespace IS.DaldeNia.Platform.Core.Data
{
    public class SpecialDocument : DomainObject
    {
    }
}
