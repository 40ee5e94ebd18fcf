// Stand-in for the config library's owner of a title editor (outside code).

namespace Components.UI.Config
{
    public interface ITitleEditOwner
    {
    }
}
