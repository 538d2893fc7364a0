namespace IS.DaldeNia.Platform.Core.Data
{
    public class PaidActionType : DomainObject
    {
    }
}
