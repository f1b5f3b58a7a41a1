using System;

namespace GARVIRIO.Models
{
    /// <summary>
    /// The signed-in user's account as the authentication service reports it.
    /// </summary>
    public class Authentication
    {
        public DateTime PasswordExpiresOn { get; set; }
    }
}
