// Stand-in for the switcher's marker of items kept on its clipboard between contexts (outside code).
namespace Components.UI.Switcher
{
    public interface IFrameBufferClipboardItem
    {
    }
}
