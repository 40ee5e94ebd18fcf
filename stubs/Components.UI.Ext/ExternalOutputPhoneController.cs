// Stand-in for the external-sources library's controller of the headphone output on the motherboard (outside code).
namespace Components.UI.Ext
{
    public class ExternalOutputPhoneController
    {
        public ExternalOutputPhoneController(IExtApp app)
        {
        }
    }
}
