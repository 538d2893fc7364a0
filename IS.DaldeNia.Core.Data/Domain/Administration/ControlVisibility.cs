namespace IS.DaldeNia.Platform.Core.Data.Domain.Administration
{
    /// <summary>
    /// A control of a form that a user may see, a row of dbo.fnGetUserControlsToShow.
    /// </summary>
    public class ControlVisibility
    {
        public string ElementName { get; set; }
    }
}
