// Stand-in for BestHTTP's AuthenticationTypes, the kind of Credentials (src/BestHTTP/Authentication).
namespace BestHTTP.Authentication
{
    public enum AuthenticationTypes
    {
        Unknown
    }
}
