// Stand-in for the admin library's file copy helpers and media content reader (outside code).
namespace Framework.UI.Admin
{
    public static class FileCopy
    {
        public class MediaContentReader
        {
            public MediaContentReader(string fileLocation)
            {
                FileLocation = fileLocation;
            }

            public string FileLocation { get; }
        }
    }
}
