namespace IS.DaldeNia.Platform.Core.Data
{
    /// <summary>
    /// One right of a user on a table, a row of dbo.fnGetUserRights: Rights is IN, UP or DL.
    /// </summary>
    public class UserRights
    {
        public string TableName { get; set; }

        public string Rights { get; set; }
    }
}
