// Stand-in for the video controls' file list (outside work in Components.UI.VideoControls): whether its shortcuts are attached.
namespace Components.UI.VideoControls
{
    public static class FileList
    {
        public static bool IsAttachedToShortcut { get; private set; }

        /// <summary>Attaches the file lists to their shortcuts; later calls do nothing.</summary>
        public static void AttachToShortcut()
        {
            IsAttachedToShortcut = true;
        }
    }
}
