namespace IS.DaldeNia.Platform.Core.Data
{
    /// <summary>
    /// A row of the view vwUSMTCarRestrictionAboutRegistration.
    /// </summary>
    public class USMTCarRestrictionAboutRegistrationView : DomainObject
    {
    }
}
