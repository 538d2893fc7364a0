/*
 * Copies a sign-in entity into a flat object with the same fields, so the administrator's list
 * receives plain values rather than the entity itself.
 */
using System;

namespace IS.DaldeNia.Platform.Core.Data.Domain.Administration
{
    /// <summary>
    /// A sign-in as the administrator's list shows it.
    /// </summary>
    public class LoginAttemptDTO
    {
        public long Id { get; set; }

        public string Login { get; set; }

        public string PC { get; set; }

        public string ip { get; set; }

        public byte Result { get; set; }

        public DateTime CreateAt { get; set; }

        public DateTime? WasActiveAt { get; set; }

        /// <summary>
        /// A null loginAttempt throws at the first read. A field added to LoginAttempt appears in
        /// the list only after it is also copied here.
        /// </summary>
        public LoginAttemptDTO(LoginAttempt loginAttempt)
        {
            Id = loginAttempt.Id;
            Login = loginAttempt.Login;
            PC = loginAttempt.PC;
            ip = loginAttempt.ip;
            Result = loginAttempt.Result;
            CreateAt = loginAttempt.CreateAt;
            WasActiveAt = loginAttempt.WasActiveAt;
        }
    }
}
