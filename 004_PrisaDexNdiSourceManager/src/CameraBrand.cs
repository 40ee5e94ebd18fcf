namespace PrisaDex.NdiSourceManager
{
    using System.Collections.Generic;

    /// <summary>
    /// A kind of source in the add combo: creates new models, and rebuilds saved ones whose
    /// CameraType it matches.
    /// </summary>
    public abstract class CameraBrand
    {
        public abstract string CameraType { get; }

        /// <summary>
        /// Must equal the Manufacturer of the models it creates, for the naming count.
        /// </summary>
        public virtual string Manufacturer
        {
            get { return this.CameraType; }
        }

        public abstract IpCameraModel CreateCameraModel();

        public abstract IpCameraModel CreateCameraModel(Dictionary<string, string> cameraConfig);

        public override string ToString()
        {
            return this.CameraType;
        }
    }
}
