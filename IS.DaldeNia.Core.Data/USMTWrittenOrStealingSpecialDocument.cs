namespace IS.DaldeNia.Platform.Core.Data
{
    public class USMTWrittenOrStealingSpecialDocument : DomainObject
    {
    }
}
