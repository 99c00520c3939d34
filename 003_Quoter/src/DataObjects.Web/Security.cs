namespace DataObjects.Web
{
    /// <summary>
    /// One row of the security list the server returns (QuoteSession.GetSecurity): whose it is,
    /// their security settings as JSON (a Quoter.Security.SecurityObject) and the resolved rights
    /// of their team.
    /// </summary>
    public class Security : DataObjectBase
    {
        public string Email { get; set; }
        public string FirstName { get; set; }
        public string Surname { get; set; }
        public string SecuritySettings { get; set; }
        public TeamSecurity TeamSecuritySettings { get; set; }
    }
}
