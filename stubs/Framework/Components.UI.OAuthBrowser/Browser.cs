// Stand-in for the sign-in (OAuth) browser window (outside code): a sign-in service is not rebuilt, so
// the page is never shown and no sign-in ever completes.
namespace Components.UI.OAuthBrowser
{
    public static class Browser
    {
        public static void LaunchOrShowBrowser(string url, bool modal, eBrowser browserType)
        {
        }
    }
}
