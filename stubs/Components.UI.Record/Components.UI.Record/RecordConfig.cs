// Stand-in for the record library's record settings panel (outside code).
using System.Windows.Controls;

namespace Components.UI.Record
{
    public class RecordConfig : UserControl
    {
    }
}
