namespace IS.DaldeNia.Platform.Core.Data
{
    public class USMTUnload : DomainObject
    {
    }
}
