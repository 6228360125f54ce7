namespace KingdomsClient
{
    /// <summary>
    /// What the account server is sent to sign in or to register.
    /// </summary>
    public class AccountDetails
    {
        /// <summary>
        /// The game's product code, as its own texts and legal documents carry it (TWBK_...).
        /// </summary>
        private const string GameSource = "TWBK";

        public string Email { get; private set; }
        public string Password { get; private set; }
        public bool AcceptsMarketing { get; private set; }
        public string Source { get; private set; }

        public AccountDetails(string email, string password, bool acceptsMarketing)
        {
            Email = email;
            Password = password;
            AcceptsMarketing = acceptsMarketing;
            Source = GameSource;
        }
    }
}
