namespace IS.DaldeNia.Platform.Core.Data
{
    /// <summary>
    /// A row of the view vwDelegatedRights.
    /// </summary>
    public class DelegatedRightsView : DomainObject
    {
    }
}
