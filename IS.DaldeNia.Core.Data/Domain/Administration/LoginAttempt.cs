using System;

namespace IS.DaldeNia.Platform.Core.Data.Domain.Administration
{
    /// <summary>
    /// A row of dbo.LoginAttemptSet: one sign-in of a login from a workstation.
    /// </summary>
    public class LoginAttempt : DomainObject
    {
        public enum Statuses : byte
        {
            InvalidLoginOrPassword = 1,
            UserClosed = 2
        }

        public string Login { get; set; }

        public string PC { get; set; }

        public string ip { get; set; }

        public byte Result { get; set; }

        public DateTime CreateAt { get; set; }

        public DateTime? WasActiveAt { get; set; }
    }
}
