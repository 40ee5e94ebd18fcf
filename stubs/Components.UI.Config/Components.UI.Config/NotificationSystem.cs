// Stand-in for the outside config library's notification list (outside code): messages are kept in a
// list that the notification button shows.
using System.Collections.ObjectModel;

namespace Components.UI.Config
{
    public class NotificationSystem
    {
        public static NotificationSystem Instance { get; } = new NotificationSystem();

        public ObservableCollection<NotificationMessage> MessageQueue { get; } = new ObservableCollection<NotificationMessage>();

        public void AddMessage(string message, PriorityLevel priorityLevel = PriorityLevel.INFO, string linkText = null, string link = null)
        {
            lock (MessageQueue)
                MessageQueue.Add(new NotificationMessage { Message = message, Priority = priorityLevel, LinkText = linkText, Link = link });
        }

        public void RemoveMessage(int index)
        {
            lock (MessageQueue)
                MessageQueue.RemoveAt(index);
        }

        public void ClearMessageQueue()
        {
            lock (MessageQueue)
                MessageQueue.Clear();
        }

        public void MarkAllRead()
        {
            lock (MessageQueue)
                foreach (var message in MessageQueue)
                    message.IsRead = true;
        }

        /// <summary>When the program started, and its name, as given to StartBootTimer.</summary>
        public System.DateTime? BootStarted { get; private set; }
        public string BootProductName { get; private set; }

        public void StartBootTimer(System.DateTime launched, string productName)
        {
            BootStarted = launched;
            BootProductName = productName;
        }
    }
}
