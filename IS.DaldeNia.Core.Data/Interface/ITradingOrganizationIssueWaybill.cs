namespace IS.DaldeNia.Platform.Core.Data.Interface
{
    /// <summary>
    /// An operation that issues forms to a trading organization (they go to the inspectorate's store).
    /// </summary>
    public interface ITradingOrganizationIssueWaybill
    {
    }
}
