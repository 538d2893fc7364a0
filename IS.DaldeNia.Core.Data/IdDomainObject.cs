namespace IS.DaldeNia.Platform.Core.Data
{
    /// <summary>
    /// A row that carries only its Id.
    /// </summary>
    public class IdDomainObject : DomainObject
    {
    }
}
