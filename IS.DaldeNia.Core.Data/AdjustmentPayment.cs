namespace IS.DaldeNia.Platform.Core.Data
{
    public class AdjustmentPayment : DomainObject
    {
    }
}
