using FrameWork.Versions.Base.CLR;

namespace Framework.UI.Admin
{
    /// <summary>
    /// Asks the user for the details that the licence server needs to create a licence for a serial,
    /// and sends them. Whether they reached ZennoNia is remembered until cleared.
    /// </summary>
    public class UserInfoDialogModel : DialogModel
    {
        private static bool s_SentToZennoNia;

        public UserInfoDialogModel(string serial)
        {
            Serial = serial;
        }

        public string Serial { get; }
        public string Name { get; set; }
        public string Email { get; set; }
        public System.Windows.Input.ICommand OkCommand => new Framework.UI.Commands.DelegateCommand(Ok);

        public static void ClearHasUserInfoBeenSent()
        {
            s_SentToZennoNia = false;
        }

        public static bool HasUserInfoBeenSentToZennoNia()
        {
            return s_SentToZennoNia;
        }

        public static void OpenDialogAndSendUserInfo(string serial, string hardwareId, UserInfoDestination destination)
        {
            var model = (UserInfoDialogModel)OpenDialog(new UserInfoDialogModel(serial), null);
            if (model.DialogResult == true)
            {
                s_SentToZennoNia = ZennoNiaSubscriptionCheck.SendUserInfo(serial, hardwareId, model.Name, model.Email, destination == UserInfoDestination.All);
            }
        }
    }
}
