namespace IS.DaldeNia.Platform.Core.Data
{
    public class USMTInformationMessage : DomainObject
    {
    }
}
