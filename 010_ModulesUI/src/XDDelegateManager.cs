using Components.UI.Services.Services;
using Components.UI.Shortcuts;

namespace Modules.UI
{
    /// <summary>
    /// The live window's delegate manager: the shortcut library's manager with this product's own
    /// delegates added (main transition, compact surface, PTZ joysticks), the surfaces' shortcut
    /// filter and the product surface delegate that maps surface rows to sources.
    /// </summary>
    public class XDDelegateManager : DelegateManager
    {
        public ProductSurfaceDelegate ProductSurfaceDelegate { get; private set; }

        /// <summary>Created once the shortcut configuration is found (TCHDCommand's &lt;config&gt;).</summary>
        public static XDDelegateManager InitXDDelegateManager()
        {
            var manager = new XDDelegateManager();
            var controlSurface = new ControlSurface();
            manager.ProductSurfaceDelegate = new ProductSurfaceDelegate(controlSurface);
            manager.AddDelegate(new MainTransitionDelegate());
            manager.AddDelegate(new TcsDelegate());
            manager.AddDelegate(new PtzDelegate("ptz"));
            for (int joystick = 1; joystick <= 2; joystick++)
            {
                var joystickMode = new GeminiJoystickModeDelegate(joystick);
                manager.AddDelegate(joystickMode);
                manager.AddDelegate(new PtzDelegate("ptzs", joystick, controlSurface, joystickMode));
            }
            manager.AddFilter(new ShortcutTranslator());
            return manager;
        }
    }
}
