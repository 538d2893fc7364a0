namespace IS.DaldeNia.Platform.Core.Data
{
    public class USMTCheckupOperationCar : DomainObject
    {
    }
}
