// Stand-in for the windowed-controls library's message dialog model (outside code).
using Framework.UI;

namespace Components.UI.WindowedControls
{
    public class MessageDialogModel : DialogModel
    {
        public MessageDialogModel(string title, string message)
        {
            Title = title;
            Message = message;
        }

        public string Title { get; }
        public string Message { get; }
        /// <summary>The view's OK button.</summary>
        public System.Windows.Input.ICommand OkCommand => new Framework.UI.Commands.DelegateCommand(Ok);
    }
}
