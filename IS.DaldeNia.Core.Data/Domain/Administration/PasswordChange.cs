using System;

namespace IS.DaldeNia.Platform.Core.Data.Domain.Administration
{
    /// <summary>
    /// A row of dbo.PasswordChangeSet: a password change of a login, kept as a hash.
    /// </summary>
    public class PasswordChange : DomainObject
    {
        public string Login { get; set; }

        public string Hash { get; set; }

        public DateTime CreateAt { get; set; }
    }
}
