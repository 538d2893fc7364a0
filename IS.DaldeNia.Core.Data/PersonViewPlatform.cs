namespace IS.DaldeNia.Platform.Core.Data
{
    /// <summary>
    /// A row of the persons' list on the desktop.
    /// </summary>
    public class PersonViewPlatform : DomainObject
    {
    }
}
