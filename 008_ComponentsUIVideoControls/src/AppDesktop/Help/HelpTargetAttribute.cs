/*
 * Tags a help control class with one target string, exposed in Target. It allows one per class and
 * is not inherited.
 */
using System;

namespace Components.UI.VideoControls.AppDesktop.Help
{
    [AttributeUsage(AttributeTargets.Class, Inherited = false, AllowMultiple = false)]
    public class HelpTargetAttribute : Attribute
    {
        public readonly string Target;
        public HelpTargetAttribute(string target)
        {
            Target = target;
        }
    }
}
