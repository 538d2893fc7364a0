namespace IS.DaldeNia.Platform.Core.Data
{
    /// <summary>
    /// A row of the view vwUSMTExcludeDateFromTheRegistry.
    /// </summary>
    public class USMTExcludeDateFromTheRegistryView : DomainObject
    {
    }
}
