namespace IS.DaldeNia.Platform.Core.Data
{
    /// <summary>
    /// A row of the view vwUSMTUnload: one export run.
    /// </summary>
    public class USMTUnloadingView : DomainObject
    {
    }
}
