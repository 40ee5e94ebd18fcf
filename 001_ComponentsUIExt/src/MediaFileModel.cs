/*
 * Names and labels a media file by its file name alone, keeping the full path for saving.
 */
namespace Components.UI.Ext
{
    public class MediaFileModel : ExternalSourceModel
    {
        public MediaFileModel(string path) : base(System.IO.Path.GetFileName(path), System.IO.Path.GetFileName(path))
        {
            Path = path;
            InputSourceType = InputSourceType.MediaSource;
        }

        public string Path { get; }
    }
}
