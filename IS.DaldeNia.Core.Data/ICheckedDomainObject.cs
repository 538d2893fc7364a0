namespace IS.DaldeNia.Platform.Core.Data
{
    /// <summary>
    /// A view row that carries the IsChecked flag of the selected rows.
    /// </summary>
    public interface ICheckedDomainObject
    {
    }
}
