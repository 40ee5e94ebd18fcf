/*
 * Holds no state: the constructor takes an app and keeps nothing of it.
 */
namespace Components.UI.Ext
{
    public class ExternalOutputPhoneController
    {
        public ExternalOutputPhoneController(IExtApp app)
        {
        }
    }
}
