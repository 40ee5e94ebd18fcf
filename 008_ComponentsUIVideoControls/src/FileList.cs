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
