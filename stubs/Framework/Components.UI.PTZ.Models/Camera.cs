// Stand-in for the PTZ library's camera settings (outside code): plain state.
namespace Components.UI.PTZ.Models
{
    public class Camera
    {
        /// <summary>Whether the camera can pan, tilt and zoom.</summary>
        public bool PTZ { get; set; }
    }
}
