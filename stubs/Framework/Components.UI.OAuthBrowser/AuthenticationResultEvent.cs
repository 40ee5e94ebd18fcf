// Stand-in for the sign-in browser's result callback (outside code).
namespace Components.UI.OAuthBrowser
{
    public delegate void AuthenticationResultEvent(bool succeeded, string result);
}
