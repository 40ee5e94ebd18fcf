// Stand-in for the services library's service of shortcut providers (outside code).
namespace Components.UI.Services.Interfaces.Services
{
    public interface IShortcutsService
    {
        void RegisterProvider(Components.UI.Shortcuts.IShortcutProvider provider, bool isDefault);
    }
}
