// Stand-in for DocuSign.eSign.Client.Configuration (DocuSign eSign SDK): holds the base path and
// the bearer token the API classes send.
namespace DocuSign.eSign.Client
{
    public class Configuration
    {
        public string BasePath { get; set; }
        public string AccessToken { get; set; }
    }
}
