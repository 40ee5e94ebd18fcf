// Stand-in for the outside config library's notification entry (outside code).
namespace Components.UI.Config
{
    public class NotificationMessage
    {
        public string Message { get; set; }

        public PriorityLevel Priority { get; set; }

        public string Link { get; set; }

        public string LinkText { get; set; }

        public string FilePath { get; set; }

        public bool IsRead { get; set; }
    }
}
