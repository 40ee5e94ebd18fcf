/*
 * Builds the whole control in code: a swatch button opens a popup holding sixteen toggle buttons,
 * one per fixed colour, followed by an image button. Clicking a colour unchecks every toggle,
 * checks that one, sets ColourPicked (whose change callback paints the swatch) and closes the
 * popup. The image button is shown only if ImageSourcePickedEvent has a subscriber when the popup
 * opens. Choosing a file shows it in the swatch and raises the event with the image and its path.
 * ClearSelection and ForceSelection keep the checked toggle in step with a brush set from outside.
 */
using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using Microsoft.Win32;

namespace Components.UI.VideoControls.LivePanel
{
    /// <summary>
    /// A swatch that opens a popup of colours to pick from; where an image handler is attached the
    /// popup also offers an image file instead of a colour.
    /// </summary>
    public class ColorPicker : UserControl
    {
        /// <summary>
        /// The callback runs only when the value actually changes, including changes made by
        /// bindings; a null brush leaves the swatch with no background.
        /// </summary>
        public static readonly DependencyProperty ColourPickedProperty = DependencyProperty.Register(
            "ColourPicked", typeof(Brush), typeof(ColorPicker), new PropertyMetadata(null, (d, e) => ((ColorPicker)d).m_swatch.Background = (Brush)e.NewValue));

        private static readonly Color[] s_colours =
        {
            Colors.Black, Colors.DimGray, Colors.Gray, Colors.White, Colors.DarkRed, Colors.Red, Colors.Orange, Colors.Gold,
            Colors.Yellow, Colors.DarkGreen, Colors.LimeGreen, Colors.Teal, Colors.DodgerBlue, Colors.Navy, Colors.Purple, Colors.HotPink
        };

        private readonly Button m_swatch = new Button { MinHeight = 20, MinWidth = 40 };
        /// <summary>
        /// A width of 176 fits four 40-wide buttons with 2-pixel margins on each side (4 × 44 =
        /// 176), so the 16 colours wrap into four rows and the image button goes on a fifth.
        /// </summary>
        private readonly WrapPanel m_swatches = new WrapPanel { Width = 176, Background = Brushes.Black };
        private readonly Button m_imageButton = new Button { Content = "Image...", Margin = new Thickness(2) };
        private ImageSource m_backgroundImageSource;

        public ColorPicker()
        {
            ColorPickerSwatchesPopup = new Popup { PlacementTarget = m_swatch, Placement = PlacementMode.Bottom, StaysOpen = false, Child = m_swatches };
            foreach (var colour in s_colours)
            {
                var brush = new SolidColorBrush(colour);
                // Tag keeps the brush so that ForceSelection can compare colours without reading
                // Background.
                var button = new ToggleButton { Width = 40, Height = 20, Margin = new Thickness(2), Background = brush, Tag = brush };
                button.Click += (s, e) =>
                {
                    // A ToggleButton flips its own IsChecked before Click fires, so clearing all
                    // toggles and then checking this one leaves exactly one checked, even when the
                    // already-checked button is clicked again.
                    ClearSelection();
                    button.IsChecked = true;
                    ColourPicked = brush;
                    ColorPickerSwatchesPopup.IsOpen = false;
                };
                m_swatches.Children.Add(button);
            }

            m_imageButton.Click += OnImageButtonClick;
            m_swatches.Children.Add(m_imageButton);
            m_swatch.Click += (s, e) =>
            {
                // This is checked each time the popup opens, so a handler attached later shows the
                // button on the next open.
                m_imageButton.Visibility = ImageSourcePickedEvent != null ? Visibility.Visible : Visibility.Collapsed;
                ColorPickerSwatchesPopup.IsOpen = true;
            };
            // The popup sits in the grid next to the swatch, while PlacementTarget anchors it
            // below the swatch.
            Content = new Grid { Children = { m_swatch, ColorPickerSwatchesPopup } };
        }

        /// <summary>Raised when an image file was picked.</summary>
        public event EventHandler<ProcessImageSourceEventArgs> ImageSourcePickedEvent;

        /// <summary>The popup of swatches; picking closes it.</summary>
        public Popup ColorPickerSwatchesPopup { get; }

        public Brush ColourPicked
        {
            get => (Brush)GetValue(ColourPickedProperty);
            set => SetValue(ColourPickedProperty, value);
        }

        /// <summary>The image shown in the swatch instead of the colour.</summary>
        public ImageSource BackgroundImageSource
        {
            get => m_backgroundImageSource;
            set
            {
                m_backgroundImageSource = value;
                // A null value removes the content; the image is drawn 16 high over ColourPicked,
                // which stays as the background.
                m_swatch.Content = value == null ? null : new Image { Source = value, Height = 16 };
            }
        }

        public void ClearSelection()
        {
            foreach (var button in m_swatches.Children.OfType<ToggleButton>())
            {
                button.IsChecked = false;
            }
        }

        /// <summary>Marks the swatch of the brush's colour as selected (none when no swatch has it).</summary>
        public void ForceSelection(Brush brush)
        {
            // A brush that is not solid, or a null brush, gives a null colour, so every toggle
            // ends up unchecked.
            var colour = (brush as SolidColorBrush)?.Color;
            foreach (var button in m_swatches.Children.OfType<ToggleButton>())
            {
                button.IsChecked = colour != null && ((SolidColorBrush)button.Tag).Color == colour;
            }
        }

        private void OnImageButtonClick(object sender, RoutedEventArgs e)
        {
            // The popup closes before the modal dialog opens.
            ColorPickerSwatchesPopup.IsOpen = false;
            var dialog = new OpenFileDialog { Filter = "Images|*.png;*.jpg;*.jpeg;*.bmp;*.gif" };
            // ShowDialog returns bool?, and cancelling gives false; the return leaves the swatch
            // as it was and raises no event.
            if (dialog.ShowDialog() != true)
            {
                return;
            }

            var image = new BitmapImage(new Uri(dialog.FileName));
            BackgroundImageSource = image;
            ImageSourcePickedEvent?.Invoke(this, new ProcessImageSourceEventArgs(image, dialog.FileName));
        }
    }
}
