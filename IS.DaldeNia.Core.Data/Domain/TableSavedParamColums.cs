namespace IS.DaldeNia.Platform.Core.Data.Domain
{
    public class TableSavedParamColums : DomainObject
    {
    }
}
