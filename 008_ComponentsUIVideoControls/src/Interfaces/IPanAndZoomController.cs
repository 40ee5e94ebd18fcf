using System.Windows;

namespace Components.UI.VideoControls.Interfaces
{
    /// <summary>
    /// Defines a very white-bread controller interface that can be used to validate
    /// values between a View system and a Model/Data system.
    /// </summary>
    public interface IPanAndZoomController
    {
        /// <summary>
        /// The Coerce methods adjust values in place through ref and return a bool. The reverse
        /// flag selects the direction of conversion between view and model systems.
        /// </summary>
        bool CoerceScale(ref double scaleInViewSystem);
        bool CoerceOffset(double scaleInViewSystem, ref double offsetXInViewSystem, ref double offsetYInViewSystem);

        double ConvertScale(double scale, bool reverse);
        Point ConvertOffset(Point offset, double scaleInViewSystem, bool reverse);
    }

}
