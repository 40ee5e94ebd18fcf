// Stand-in for the debug library's persistence attached properties that XAML sets (outside code): plain state.
using System.Windows;

namespace FrameWork.Debug.CLR
{
    public static class PersistenceService
    {
        public static readonly DependencyProperty IdProperty = DependencyProperty.RegisterAttached("Id", typeof(string), typeof(PersistenceService));
        public static readonly DependencyProperty TypeOfControlProperty = DependencyProperty.RegisterAttached("TypeOfControl", typeof(string), typeof(PersistenceService));
        public static readonly DependencyProperty SerializeProperty = DependencyProperty.RegisterAttached("Serialize", typeof(bool), typeof(PersistenceService), new PropertyMetadata(true));
        public static readonly DependencyProperty HasEventsProperty = DependencyProperty.RegisterAttached("HasEvents", typeof(bool), typeof(PersistenceService), new PropertyMetadata(false));

        public static string GetId(DependencyObject o) => (string)o.GetValue(IdProperty);
        public static void SetId(DependencyObject o, string value) => o.SetValue(IdProperty, value);
        public static string GetTypeOfControl(DependencyObject o) => (string)o.GetValue(TypeOfControlProperty);
        public static void SetTypeOfControl(DependencyObject o, string value) => o.SetValue(TypeOfControlProperty, value);
        public static bool GetSerialize(DependencyObject o) => (bool)o.GetValue(SerializeProperty);
        public static void SetSerialize(DependencyObject o, bool value) => o.SetValue(SerializeProperty, value);
        public static bool GetHasEvents(DependencyObject o) => (bool)o.GetValue(HasEventsProperty);
        public static void SetHasEvents(DependencyObject o, bool value) => o.SetValue(HasEventsProperty, value);
    }
}
