using System.Collections.Generic;

namespace Components.UI.VideoControls.AppDesktop
{
    [System.Serializable]
    public sealed class AppSettings
    {
       /// <summary>
        /// Validations that are to be applied to all apps. In the framework these exist to give extra options
        /// for proper recovery from error.
        /// </summary>
        public List<AppValidation> Apps
        {
            get;
            set;
        } = new List<AppValidation>();

    }
}
