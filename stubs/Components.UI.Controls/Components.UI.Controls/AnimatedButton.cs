// Stand-in for the outside controls library's button that pulses while Animate is set (outside code).
using System.Windows;
using System.Windows.Controls;

namespace Components.UI.Controls
{
    public class AnimatedButton : Button
    {
        public static readonly DependencyProperty AnimateProperty = DependencyProperty.Register("Animate", typeof(bool), typeof(AnimatedButton), new PropertyMetadata(false));

        public bool Animate
        {
            get { return (bool)GetValue(AnimateProperty); }
            set { SetValue(AnimateProperty, value); }
        }
    }
}
