namespace IS.DaldeNia.Platform.Core.Data
{
    public class USMTCarRestrictionAboutRegistration : DomainObject
    {
    }
}
