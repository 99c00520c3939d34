/*
 * Pair of token strings plus an optional Isa flag, all held as public fields.
 */
namespace SytaBex.Models
{
    public class AuthTokens
    {
        public string UserToken;
        public string RefreshToken;
        public bool? Isa;
    }

}
