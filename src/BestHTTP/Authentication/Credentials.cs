using System;

namespace BestHTTP.Authentication
{
    /// <summary>
    /// Encapsulates a pair of user name and password.
    /// </summary>
    public sealed class Credentials
    {
        /// <summary>
        /// Type info of the credentials.
        /// </summary>
        public AuthenticationTypes Type { get; private set; }

        /// <summary>
        /// Name of the user.
        /// </summary>
        public string UserName { get; private set; }

        /// <summary>
        /// Password of the user.
        /// </summary>
        public string Password { get; private set; }

        /// <summary>
        /// Type defaults to AuthenticationTypes.Unknown.
        /// </summary>
        public Credentials(string userName, string password) 
            : this(AuthenticationTypes.Unknown, userName, password) 
        {}

        /// <summary>
        /// Values are stored as given, without checks, and can be set only here because the setters
        /// are private.
        /// </summary>
        public Credentials(AuthenticationTypes type, string userName, string password)
        {
            this.Type = type;
            this.UserName = userName;
            this.Password = password;
        }
    }
}
