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
    }
}
