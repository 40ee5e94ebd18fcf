// Stand-in for the media engine's reader of a media file's properties (outside code).

namespace Processing.FileReader.Main.CLR.Base
{
    public abstract class BaseMediaInfoReader
    {
    }
}
