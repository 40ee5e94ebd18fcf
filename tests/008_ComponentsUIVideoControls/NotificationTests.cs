/*
 * Creates the notification server, sends messages to its name and reads back the priority each
 * gets in the shared queue: level names map case-sensitively, so lower-case "high" gives INFO, and
 * a message with no text is not queued.
 */
using System.Linq;
using Components.UI.Config;
using Components.UI.VideoControls;
using FrameWork.Communication3.CLR;
using Xunit;

namespace Tests
{
    public class NotificationTests
    {
        [Fact]
        public void MessageSentToServerNameBecomesNotificationOfItsPriority()
        {
            var server = new NotificationSystemServer();
            var queue = NotificationSystem.Instance.MessageQueue;
            var cases = new[]
            {
                ("Custom", PriorityLevel.CUSTOM), ("High", PriorityLevel.ERROR), ("Medium", PriorityLevel.WARNING),
                ("None", PriorityLevel.DEBUG), ("high", PriorityLevel.INFO)
            };
            foreach (var (level, expected) in cases)
            {
                var text = "n008 " + level;
                Assert.True(new Xml($"<n message='{text}' priority_level='{level}'/>").Send("ui:notification_messages"));
                // Last with the unique text skips entries left in the shared queue by earlier
                // messages.
                Assert.Equal(expected, queue.Last(x => x.Message == text).Priority);
            }

            var count = queue.Count;
            new Xml("<n priority_level='High'/>").Send("ui:notification_messages");
            Assert.Equal(count, queue.Count);
        }
    }
}
