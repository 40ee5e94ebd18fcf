// Stand-in for the framework's OK/cancel dialog with a long message and a "don't ask again" box (outside code).
namespace Framework.UI
{
    public class OkCancelDialogLong : DialogModel
    {
        public OkCancelDialogLong(string icon, string title, string message, string question, bool showDontBotherMe, string okText, string cancelText)
        {
            Icon = icon;
            Title = title;
            Message = message;
            Question = question;
            ShowDontBotherMe = showDontBotherMe;
            OkText = okText;
            CancelText = cancelText;
        }

        public string Icon { get; }
        public string Title { get; }
        public string Message { get; }
        public string Question { get; }
        public bool ShowDontBotherMe { get; }
        public string OkText { get; }
        public string CancelText { get; }
        /// <summary>Whether the user asked not to be asked again.</summary>
        public bool DontBotherMe { get; set; }
        /// <summary>The view's OK button.</summary>
        public System.Windows.Input.ICommand OkCommand => new Framework.UI.Commands.DelegateCommand(Ok);
    }
}
