/*
 * Implements a ToggleButton whose template is only a ContentPresenter, so its content (a 2-pixel
 * border holding an image under a wrapping text block) is its entire look. Any dependency property
 * change, including IsChecked, Background and the font properties, reruns Refresh. Refresh takes
 * each value from the toggled set while the button is checked and IsToggleable, and otherwise from
 * the normal set or the button's own Background, Foreground and font properties. IsSelected only
 * switches the border between white and transparent, whatever the toggle state. The registered
 * properties have no callbacks, so OnPropertyChanged is the one path that updates the visuals.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Media;

namespace Components.UI.VideoControls.LivePanel
{
    /// <summary>
    /// A live panel button with a normal and a toggled (alternate) look: text, colours, image, font
    /// and alignment each have a toggled twin, shown while the button is checked and toggleable.
    /// </summary>
    public class LivePanelToggleButton : ToggleButton
    {
        public static readonly DependencyProperty IsSelectedProperty = Register("IsSelected", typeof(bool), false);
        public static readonly DependencyProperty IsToggleableProperty = Register("IsToggleable", typeof(bool), false);
        public static readonly DependencyProperty ButtonTextProperty = Register("ButtonText", typeof(string), null);
        public static readonly DependencyProperty ButtonTextToggledProperty = Register("ButtonTextToggled", typeof(string), null);
        public static readonly DependencyProperty BackgroundToggledProperty = Register("BackgroundToggled", typeof(Brush), null);
        public static readonly DependencyProperty BackgroundImageProperty = Register("BackgroundImage", typeof(ImageSource), null);
        public static readonly DependencyProperty BackgroundImageToggledProperty = Register("BackgroundImageToggled", typeof(ImageSource), null);
        /// <summary>
        /// Toggled text defaults to white at size 16, while normal text follows the control's own
        /// Foreground and FontSize, so a toggled button can look different even when no toggled
        /// value is set.
        /// </summary>
        public static readonly DependencyProperty ForegroundToggledProperty = Register("ForegroundToggled", typeof(Brush), Brushes.White);
        public static readonly DependencyProperty FontWeightToggledProperty = Register("FontWeightToggled", typeof(FontWeight), FontWeights.Normal);
        public static readonly DependencyProperty FontStyleToggledProperty = Register("FontStyleToggled", typeof(FontStyle), FontStyles.Normal);
        public static readonly DependencyProperty TextDecorationsNormalProperty = Register("TextDecorationsNormal", typeof(TextDecorationCollection), null);
        public static readonly DependencyProperty TextDecorationsToggledProperty = Register("TextDecorationsToggled", typeof(TextDecorationCollection), null);
        /// <summary>
        /// The default must have exactly the property's type; 16.0 works for a double, but an int
        /// 16 would make registration throw.
        /// </summary>
        public static readonly DependencyProperty FontSizeToggledProperty = Register("FontSizeToggled", typeof(double), 16.0);
        public static readonly DependencyProperty HorizontalTextAlignmentProperty = Register("HorizontalTextAlignment", typeof(HorizontalAlignment), HorizontalAlignment.Center);
        public static readonly DependencyProperty HorizontalTextAlignmentToggledProperty = Register("HorizontalTextAlignmentToggled", typeof(HorizontalAlignment), HorizontalAlignment.Center);
        public static readonly DependencyProperty VerticalTextAlignmentProperty = Register("VerticalTextAlignment", typeof(VerticalAlignment), VerticalAlignment.Center);
        public static readonly DependencyProperty VerticalTextAlignmentToggledProperty = Register("VerticalTextAlignmentToggled", typeof(VerticalAlignment), VerticalAlignment.Center);

        private readonly Border m_border = new Border { BorderThickness = new Thickness(2) };
        private readonly Image m_image = new Image { Stretch = Stretch.UniformToFill };
        private readonly TextBlock m_text = new TextBlock { TextWrapping = TextWrapping.Wrap, Margin = new Thickness(4) };

        public LivePanelToggleButton()
        {
            // This replaces the standard ToggleButton chrome, so the control's own Background and
            // border are not drawn directly; Refresh copies them onto m_border instead.
            Template = new ControlTemplate(typeof(LivePanelToggleButton)) { VisualTree = new FrameworkElementFactory(typeof(ContentPresenter)) };
            m_border.Child = new Grid { Children = { m_image, m_text } };
            Content = m_border;
            Margin = new Thickness(2);
            // Sets the first look from the default values before any property has changed.
            Refresh();
        }

        private static DependencyProperty Register(string name, System.Type type, object defaultValue)
        {
            return DependencyProperty.Register(name, type, typeof(LivePanelToggleButton), new PropertyMetadata(defaultValue));
        }

        public bool IsSelected
        {
            get => (bool)GetValue(IsSelectedProperty);
            set => SetValue(IsSelectedProperty, value);
        }

        public bool IsToggleable
        {
            get => (bool)GetValue(IsToggleableProperty);
            set => SetValue(IsToggleableProperty, value);
        }

        /// <summary>
        /// Refresh sets properties only on the child elements, not on this button, so it does not
        /// re-enter this method.
        /// </summary>
        protected override void OnPropertyChanged(DependencyPropertyChangedEventArgs e)
        {
            base.OnPropertyChanged(e);
            Refresh();
        }

        /// <summary>Shows the toggled look while checked and toggleable, else the normal look.</summary>
        private void Refresh()
        {
            if (m_text == null)
            {
                return;
            }

            // IsChecked is bool?, and the indeterminate null counts as not toggled. For example,
            // IsChecked true with IsToggleable false shows the normal look.
            var toggled = IsChecked == true && IsToggleable;
            // With no BackgroundToggled set, a toggled button's border has no background.
            m_border.Background = (Brush)(toggled ? GetValue(BackgroundToggledProperty) : Background);
            m_border.BorderBrush = IsSelected ? Brushes.White : Brushes.Transparent;
            m_image.Source = (ImageSource)GetValue(toggled ? BackgroundImageToggledProperty : BackgroundImageProperty);
            m_text.Text = (string)GetValue(toggled ? ButtonTextToggledProperty : ButtonTextProperty);
            m_text.Foreground = (Brush)(toggled ? GetValue(ForegroundToggledProperty) : Foreground);
            m_text.FontWeight = toggled ? (FontWeight)GetValue(FontWeightToggledProperty) : FontWeight;
            m_text.FontStyle = toggled ? (FontStyle)GetValue(FontStyleToggledProperty) : FontStyle;
            m_text.FontSize = toggled ? (double)GetValue(FontSizeToggledProperty) : FontSize;
            m_text.TextDecorations = (TextDecorationCollection)GetValue(toggled ? TextDecorationsToggledProperty : TextDecorationsNormalProperty);
            m_text.HorizontalAlignment = (HorizontalAlignment)GetValue(toggled ? HorizontalTextAlignmentToggledProperty : HorizontalTextAlignmentProperty);
            m_text.VerticalAlignment = (VerticalAlignment)GetValue(toggled ? VerticalTextAlignmentToggledProperty : VerticalTextAlignmentProperty);
        }
    }
}
