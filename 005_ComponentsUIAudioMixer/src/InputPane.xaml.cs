/*
 * Hosts one mixer input channel strip and forwards the user's actions on it to the bound input
 * stream object. The constructor sets the fader width and logo visibility from product and setting
 * queries. On Loaded it subscribes to display-name greying changes for IP sources. Solo and mute
 * clicks also forward the resulting state as a named shortcut to the macro system.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Input;

namespace Components.UI.AudioMixer
{
    public partial class InputPane : UserControl
    {
        /// <summary>
        /// The Loaded, gear, solo and mute handlers read Input without a null check, so it must be
        /// set, for example by binding, before they run.
        /// </summary>
        public static readonly DependencyProperty InputProperty = DependencyProperty.Register("Input", typeof(InputStream),
                                                                 typeof(InputPane), new PropertyMetadata(null));
        /// <summary>
        /// Defaults to 64; the constructor raises it to 92 for two product types.
        /// </summary>
        public static readonly DependencyProperty InputFaderWidthProperty = DependencyProperty.Register("InputFaderWidth", typeof(int),
                                                                 typeof(InputPane), new PropertyMetadata(64));

        private Brush DefaultLabelBrush;
        private Brush GraniteGrey;
        public InputPane()
        {
            InitializeComponent();

            // Either of the two product types widens the fader from the default 64 to 92.
            if (FrameWork.Versions.CLR.Access.ProductType() == FrameWork.Versions.Base.CLR.ProductType.PELBETOProductOvationLite
                || FrameWork.Versions.CLR.Access.ProductType() == FrameWork.Versions.Base.CLR.ProductType.PELBETOProductC1SLite)
            {
                InputFaderWidth = 92;
            }
            // Only the exact string "true" hides the logo; any other value leaves it visible.
            if (FrameWork.Versions.CLR.Access.Setting("/features/live_call_connect").Equals("true"))
            {
                SkypeLogo.Visibility = Visibility.Collapsed;
            }
            // Captured after InitializeComponent, because the Label element exists only once the
            // XAML is loaded.
            DefaultLabelBrush = Label.Foreground;
            GraniteGrey = new BrushConverter().ConvertFrom("#FF676767") as SolidColorBrush;
            Loaded += InputPane_Loaded;
        }


        /// <summary>
        /// Loaded can fire again when the control is re-added to the visual tree, so the handler is
        /// removed before it is added to avoid a double subscription.
        /// </summary>
        private void InputPane_Loaded(object sender, RoutedEventArgs e)
        {
            if (Input.IsIpSource)
            {
                Input.DisplayNameGreyedChanged -= OnDisplayNameGreyedChanged;
                Input.DisplayNameGreyedChanged += OnDisplayNameGreyedChanged;
                ProcessInputStreamDisplayName();
            }
        }

        public InputStream Input
        {
            get { return (InputStream)GetValue(InputProperty); }
            set { SetValue(InputProperty, value); }

        }

        public double FaderActualHeight
        {
            get { return Fader.ActualHeight; }
        }

        public int InputFaderWidth
        {
            get { return (int)GetValue(InputFaderWidthProperty); }
            set { SetValue(InputFaderWidthProperty, value); }
        }


        protected void OnGearClicked(object sender, RoutedEventArgs args)
        {
            AudioConfigRequestEventArgs rArgs = new AudioConfigRequestEventArgs();
            // The clicked element is passed along so the configuration popup can be placed next to
            // it.
            rArgs.PlacementTarget = sender as FrameworkElement;
            rArgs.AudioStream = Input;
            Input.TriggerConfigRequest(rArgs);
        }

        // render VUs
        public int RenderVus()
        {
            return Fader.UpdateRender();

        }
        private void OnSoloClicked(object sender, RoutedEventArgs e)
        {
            // Ctrl is sampled at click time: held means only audio solos are cleared, otherwise
            // all of them are.
            bool isClearType = (Keyboard.IsKeyDown(Key.LeftCtrl) || Keyboard.IsKeyDown(Key.RightCtrl));

            Input.Solo = !Input.Solo;
            // Other solos are cleared only when this click turns solo on, not when it turns solo
            // off.
            if (Input.Solo == true && Input.ClearAllSolosButThis != null)  //user clicked this solo, clear all the other solos
            {
                ClearSoloEventArgs newArgs = new ClearSoloEventArgs();
                newArgs.ClearType = isClearType ? ClearSoloEventArgs.ClearSoloType.Audio : ClearSoloEventArgs.ClearSoloType.All;
                Input.ClearAllSolosButThis(Input, newArgs);
            }

            Components.UI.Shortcuts.ShortcutEventArgs sArgs = new Shortcuts.ShortcutEventArgs();
            // With a prefix of "in1", the name becomes "in1_solo", and the value is the solo state
            // after the toggle.
            sArgs.ShortcutName = Input.ShortcutsPrefix + "_solo";
            sArgs.Value = Input.Solo;

            Shortcuts.Shortcuts.GetShortcuts().SendShortcutToMacro(sArgs.ShortcutName, sArgs.Value);
        }

        private void OnMuteClicked(object sender, RoutedEventArgs e)
        {

            Components.UI.Shortcuts.ShortcutEventArgs sArgs = new Shortcuts.ShortcutEventArgs();
            sArgs.ShortcutName = Input.ShortcutsPrefix + "_mute";
            // Mute is not toggled here; whatever value Input.Mute holds when the handler runs is
            // forwarded.
            sArgs.Value = Input.Mute;

            Shortcuts.Shortcuts.GetShortcuts().SendShortcutToMacro(sArgs.ShortcutName, sArgs.Value);
        }

        protected void OnSizeChanged(object sender, SizeChangedEventArgs e)
        {
            // The solo-talk control is hidden only below 200 pixels; at exactly 200 it is visible.
            if (ActualHeight < 200)
                solo_talk.Visibility = System.Windows.Visibility.Collapsed;
            else
                solo_talk.Visibility = System.Windows.Visibility.Visible;
        }


        private void OnDisplayNameGreyedChanged(object o, System.EventArgs e)
        {
            ProcessInputStreamDisplayName();
        }

        private void ProcessInputStreamDisplayName()
        {
            _ = Input.DisplayNameGreyed;
        }
    }
}
