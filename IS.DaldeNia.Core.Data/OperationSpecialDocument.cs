namespace IS.DaldeNia.Platform.Core.Data
{
    public class OperationSpecialDocument : DomainObject
    {
    }
}
