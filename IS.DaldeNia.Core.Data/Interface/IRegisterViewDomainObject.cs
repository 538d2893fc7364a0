namespace IS.DaldeNia.Platform.Core.Data.Interface
{
    /// <summary>
    /// A register view row filtered by inspectorate and by its operation date.
    /// </summary>
    public interface IRegisterViewDomainObject : IRegisterViewWithotOperationDateDomainObject
    {
    }
}
