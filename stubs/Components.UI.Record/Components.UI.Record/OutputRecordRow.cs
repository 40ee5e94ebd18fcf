// Stand-in for the record library's row of one recorder's settings (outside code).
using System.Windows;
using System.Windows.Controls;

namespace Components.UI.Record
{
    public class OutputRecordRow : UserControl
    {
        public static readonly DependencyProperty RecordProperty = DependencyProperty.Register("Record", typeof(object), typeof(OutputRecordRow));

        /// <summary>The recorder the row shows.</summary>
        public object Record
        {
            get { return GetValue(RecordProperty); }
            set { SetValue(RecordProperty, value); }
        }
    }
}
