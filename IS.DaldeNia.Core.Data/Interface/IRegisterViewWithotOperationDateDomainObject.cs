namespace IS.DaldeNia.Platform.Core.Data.Interface
{
    /// <summary>
    /// A register view row filtered by inspectorate only.
    /// </summary>
    public interface IRegisterViewWithotOperationDateDomainObject : ICheckedDomainObject
    {
    }
}
