// Stand-in for the sign-in browser's page kinds (outside code).
namespace Components.UI.OAuthBrowser
{
    public enum eBrowser
    {
        Autoconfigure
    }
}
