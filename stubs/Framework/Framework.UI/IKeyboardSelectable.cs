// Stand-in for the framework's keyboard-navigable list interface (outside code).
namespace Framework.UI
{
    public interface IKeyboardSelectable
    {
        bool IsSelected { get; set; }
        bool HandlesHorizontalKeyboard { get; }
        bool SelectNext();
        bool SelectPrevious();
        bool SelectFirst();
        bool SelectLast();
        bool Deselect();
        void ExecuteCurrentItem();
    }
}
