// Stand-in for the shortcuts library's feed of an audio meter to a control surface's meter lights (outside code).
namespace Components.UI.Shortcuts
{
    public class VUMeterToCS
    {
        public object AudioMixer { get; set; }

        /// <summary>The meter being fed; null when none.</summary>
        public string CurrentSource { get; private set; }
        public string[] CurrentShortcuts { get; private set; }

        public void StartVUTicking(string source, string leftShortcut, string rightShortcut, int steps, bool stereo)
        {
            CurrentSource = source;
            CurrentShortcuts = new[] { leftShortcut, rightShortcut };
        }

        public void StopCurrentVUTicking()
        {
            CurrentSource = null;
            CurrentShortcuts = null;
        }
    }
}
