// Stand-in for the controller of an external output's source (outside work in Components.UI.Ext).
namespace Components.UI.Ext
{
    public class ExternalOutputSourceController
    {
    }
}
