using System;

namespace Components.UI.VideoControls.AppDesktop.AppLaunchActions
{
    /// <summary>
    /// Something done before an app is launched from its taskbar icon. Each action names the app
    /// (FC4Name) it belongs to with an <see cref="AppLaunchActionTargetAttribute"/>.
    /// </summary>
    public abstract class AppLaunchAction
    {
        /// <summary>Prepares what the actions share; called once before the icons are made.</summary>
        public static void Init()
        {
        }

        public abstract void DoAction();
    }

    [AttributeUsage(AttributeTargets.Class, Inherited = false, AllowMultiple = false)]
    public class AppLaunchActionTargetAttribute : Attribute
    {
        public readonly string Target;

        public AppLaunchActionTargetAttribute(string target)
        {
            Target = target;
        }
    }
}
