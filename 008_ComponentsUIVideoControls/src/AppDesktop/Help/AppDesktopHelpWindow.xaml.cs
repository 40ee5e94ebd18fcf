/*
 * A help overlay that steps through five animated slides with Back and Forward buttons, and shows
 * one of two parallel sets of artwork depending on IsOrangeProduct. Loaded picks the artwork, then
 * looks up the slide, reset and button storyboards from resources and wires each slide's
 * completion to StopSlide. BeginSlide and StopSlide bracket each slide: SbIsPlaying is true
 * between them, and the navigation clicks are ignored while it is set. Becoming visible replays
 * the current slide, and Unloaded resets the sequence to the first slide.
 */
using FrameWork.Versions.Base.CLR;

using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media.Animation;

namespace Components.UI.VideoControls.AppDesktop.Help
{
    public partial class AppDesktopHelpWindow : UserControl
    {
        /// <summary>
        /// ApplicationName and ApplicationTag default to null; Loaded passes ApplicationName to
        /// SetAppItemVisibility.
        /// </summary>
        public static readonly DependencyProperty ApplicationNameProperty
          = DependencyProperty.Register("ApplicationName", typeof(string), typeof(AppDesktopHelpWindow), new PropertyMetadata(null));
        public static readonly DependencyProperty ApplicationTagProperty
          = DependencyProperty.Register("ApplicationTag", typeof(string), typeof(AppDesktopHelpWindow), new PropertyMetadata(null));
        /// <summary>
        /// Both flags default to false, and the constructor sets them before InitializeComponent,
        /// so the XAML sees their values from the start.
        /// </summary>
        public static readonly DependencyProperty IsOrangeProductProperty
          = DependencyProperty.Register("IsOrangeProduct", typeof(bool), typeof(AppDesktopHelpWindow), new PropertyMetadata(false));
        public static readonly DependencyProperty IsTC1PROProperty
          = DependencyProperty.Register("IsTC1PRO", typeof(bool), typeof(AppDesktopHelpWindow), new PropertyMetadata(false));

        /// <summary>
        /// Slide storyboards in display order, indexed by SbIndex; Loaded replaces this list with
        /// five entries.
        /// </summary>
        public List<Storyboard> SbList { get; set; } = new List<Storyboard>();
        public Storyboard SbReset { get; set; }
        
        /// <summary>
        /// Looked up in Loaded; SbDown starts with every slide and SbUp runs when a slide ends.
        /// </summary>
        private Storyboard SbDown;
        private Storyboard SbUp;
        /// <summary>
        /// SbIndex is the current slide. SbIsPlaying is set by BeginSlide and cleared by StopSlide,
        /// and it blocks both navigation buttons in between.
        /// </summary>
        public int SbIndex { get; set; }
        public bool SbIsPlaying { get; set; }

        public string ApplicationName
        {
            get { return (string)GetValue(ApplicationNameProperty); }
            set { SetValue(ApplicationNameProperty, value); }
        }
        public string ApplicationTag
        {
            get { return (string)GetValue(ApplicationTagProperty); }
            set { SetValue(ApplicationTagProperty, value); }
        }
        public bool IsOrangeProduct
        {
            get { return (bool)GetValue(IsOrangeProductProperty); }
            set { SetValue(IsOrangeProductProperty, value); }
        }
        public bool IsTC1PRO
        {
            get { return (bool)GetValue(IsTC1PROProperty); }
            set { SetValue(IsTC1PROProperty, value); }
        }

        public AppDesktopHelpWindow()
        {
            IsOrangeProduct = ProcessOrchestrator.IsOrangeProduct;
            // IsTC1PRO later decides which of the two switcher image pairs Loaded toggles.
            if (FrameWork.Versions.CLR.Access.ProductType() == ProductType.TriCasterCore)   //FYI TC1PRO
            {
                IsTC1PRO = true;
            }

            InitializeComponent();

            // The MouseDown handler marks the event handled, so clicks on the overlay do not reach
            // elements behind it.
            MouseDown += AppDesktopHelpWindow_MouseDown;
            Loaded += AppDesktopHelpWindow_Loaded;
            Unloaded += AppDesktopHelpWindow_Unloaded;
            IsVisibleChanged += OnIsVisibleChanged;

            GoForwardButton.Click += GoForwardButton_Click;
            GoBackButton.Click += GoBackButton_Click;
        }

        /// <summary>
        /// Expects SbList to be filled, which Loaded does; it always plays the first slide,
        /// whatever SbIndex holds.
        /// </summary>
        public void StartAnimation()
        {
            BeginStoryboard(SbList[0]);
            BeginSlide();
        }

        public void BeginSlide()
        {
            BeginStoryboard(SbDown);
            SbIsPlaying = true;
        }

        /// <summary>
        /// Runs when a slide storyboard completes and shows only the buttons that lead somewhere.
        /// With five slides, index 0 hides Back, index 4 hides Forward, and indexes 1 to 3 show
        /// both.
        /// </summary>
        public void StopSlide()
        {
            if (SbIndex == 0)
            {
                GoBackButton.Opacity = 0;
                GoForwardButton.Opacity = 1;
            }
            else if (SbIndex == SbList.Count - 1)
            {
                GoForwardButton.Opacity = 0;
                GoBackButton.Opacity = 1;
            }
            else
            {
                GoForwardButton.Opacity = 1;
                GoBackButton.Opacity = 1;
            }

            BeginStoryboard(SbUp);
            SbIsPlaying = false;
        }

        /// <summary>
        /// Runs ResetAll, plays the button-up storyboard, clears SbIsPlaying through StopSlide, and
        /// returns the sequence to slide 0.
        /// </summary>
        public void ResetAnimation()
        {
            SbReset.Begin();
            StopSlide();

            SbIndex = 0;
        }


        private void OnIsVisibleChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            // IsVisibleChanged also fires when the overlay is hidden, so the IsVisible test limits
            // the replay to showing. The clamp keeps a stale SbIndex inside the list before it is
            // used as an index.
            if (IsVisible &&
                SbList != null && SbList.Count > 0)
            {
                SbIndex = System.Math.Max(0, System.Math.Min(SbIndex, SbList.Count - 1));

                // HoldEnd keeps the slide's last frame on screen after it completes, rather than
                // reverting the animated properties.
                SbList[SbIndex].FillBehavior = FillBehavior.HoldEnd;
                BeginStoryboard(SbList[SbIndex]);
                BeginSlide();
            }
        }

        private void GoBackButton_Click(object sender, RoutedEventArgs e)
        {
            // Marked handled so the click does not bubble further up.
            e.Handled = true;

            // A click during a running slide or with no slides loaded does nothing.
            if (SbIsPlaying ||
                SbList.Count < 1)
            {
                return;
            }

            // Clamping both before and after the decrement keeps the index valid. At index 0 it
            // becomes -1 and is clamped back to 0, so Back on the first slide replays that slide.
            SbIndex = System.Math.Max(0, System.Math.Min(SbIndex, SbList.Count - 1));

            SbIndex--;

            SbIndex = System.Math.Max(0, System.Math.Min(SbIndex, SbList.Count - 1));

            Storyboard theSb = SbList[SbIndex];
            BeginStoryboard(theSb);
            BeginSlide();

        }

        private void GoForwardButton_Click(object sender, RoutedEventArgs e)
        {
            e.Handled = true;

            if (SbIsPlaying ||
                SbList.Count < 1)
            {
                return;
            }
            else if (SbIndex == SbList.Count - 1)
            {
                // On the last slide Forward returns without replaying, unlike Back on the first
                // slide.
                return;
            }

            // With five slides, index 2 becomes 3; the clamps keep the result within 0 to 4.
            SbIndex = System.Math.Max(0, System.Math.Min(SbIndex, SbList.Count - 1));

            SbIndex++;

            SbIndex = System.Math.Max(0, System.Math.Min(SbIndex, SbList.Count - 1));

            Storyboard theSb = SbList[SbIndex];
            BeginStoryboard(theSb);
            BeginSlide();
        }

        private void AppDesktopHelpWindow_Unloaded(object sender, RoutedEventArgs e)
        {
            // Resetting on unload means the next load starts again from slide 0.
            ResetAnimation();
        }
        
        private void AppDesktopHelpWindow_Loaded(object sender, RoutedEventArgs e)
        {
            // Each element has an orange and a plain variant, and exactly one of each pair is made
            // Visible. Hidden rather than Collapsed keeps the hidden variant's layout space.
            if (ProcessOrchestrator.IsOrangeProduct)
            {
                // Uses the live static flag rather than the IsOrangeProduct property, so a value
                // assigned to the property after construction does not change which artwork is
                // chosen.
                ZennoNiaLogoViewbox.Visibility = Visibility.Hidden;
                SelrotoLogoViewbox.Visibility = Visibility.Visible;

                OverallBGBlue.Visibility = Visibility.Hidden;
                OverallBGGrey.Visibility = Visibility.Visible;

                Help_AppDesktopBG_Orange.Visibility = Visibility.Visible;
                Help_AppDesktopBG.Visibility = Visibility.Hidden;

                AssignCallersImageOrange.Visibility = Visibility.Visible;
                AssignCallersImage.Visibility = Visibility.Hidden;

                Help_ConfigPanel_Orange.Visibility = Visibility.Visible;
                Help_ConfigPanel.Visibility = Visibility.Hidden;

                Help_LocalMenu_Orange.Visibility = Visibility.Visible;
                Help_LocalMenu.Visibility = Visibility.Hidden;

                Help_ConfigMenu1_Orange.Visibility = Visibility.Visible;
                Help_ConfigMenu1.Visibility = Visibility.Hidden;

                Help_ConfigMenu2_Orange.Visibility = Visibility.Visible;
                Help_ConfigMenu2.Visibility = Visibility.Hidden;

                Help_AudioMixer_Orange.Visibility = Visibility.Visible;
                Help_AudioMixer.Visibility = Visibility.Hidden;

                // Only one switcher image pair is toggled, chosen by IsTC1PRO; the other pair
                // keeps whatever visibility the XAML gives it.
                if (!IsTC1PRO)
                {
                    switcherMainImage_Orange.Visibility = Visibility.Visible;
                    switcherMainImage.Visibility = Visibility.Hidden;
                }
                else
                {
                    switcherMainImage_CallersOn5_Orange.Visibility = Visibility.Visible;
                    switcherMainImage_CallersOn5.Visibility = Visibility.Hidden;
                }

                Help_TC_ColorGroup_Orange.Visibility = Visibility.Visible;
                Help_TC_ColorGroup.Visibility = Visibility.Hidden;

                Help_Talkback_Orange.Visibility = Visibility.Visible;
                Help_Talkback.Visibility = Visibility.Hidden;
            }
            else
            {
                ZennoNiaLogoViewbox.Visibility = Visibility.Visible;
                SelrotoLogoViewbox.Visibility = Visibility.Hidden;

                OverallBGBlue.Visibility = Visibility.Visible;
                OverallBGGrey.Visibility = Visibility.Hidden;

                Help_AppDesktopBG_Orange.Visibility = Visibility.Hidden;
                Help_AppDesktopBG.Visibility = Visibility.Visible;

                AssignCallersImageOrange.Visibility = Visibility.Hidden;
                AssignCallersImage.Visibility = Visibility.Visible;

                Help_ConfigPanel_Orange.Visibility = Visibility.Hidden;
                Help_ConfigPanel.Visibility = Visibility.Visible;

                Help_LocalMenu_Orange.Visibility = Visibility.Hidden;
                Help_LocalMenu.Visibility = Visibility.Visible;

                Help_ConfigMenu1_Orange.Visibility = Visibility.Hidden;
                Help_ConfigMenu1.Visibility = Visibility.Visible;

                Help_ConfigMenu2_Orange.Visibility = Visibility.Hidden;
                Help_ConfigMenu2.Visibility = Visibility.Visible;

                Help_AudioMixer_Orange.Visibility = Visibility.Hidden;
                Help_AudioMixer.Visibility = Visibility.Visible;

                if (!IsTC1PRO)
                {
                    switcherMainImage_Orange.Visibility = Visibility.Hidden;
                    switcherMainImage.Visibility = Visibility.Visible;
                }
                else
                {
                    switcherMainImage_CallersOn5_Orange.Visibility = Visibility.Hidden;
                    switcherMainImage_CallersOn5.Visibility = Visibility.Visible;
                }

                Help_TC_ColorGroup_Orange.Visibility = Visibility.Hidden;
                Help_TC_ColorGroup.Visibility = Visibility.Visible;

                Help_Talkback_Orange.Visibility = Visibility.Hidden;
                Help_Talkback.Visibility = Visibility.Visible;
            }

            // The name comes from the ApplicationName dependency property, so it must be set
            // before the control loads to take effect.
            SetAppItemVisibility(ApplicationName);

            // A new list on each load keeps the slide list from growing with repeated Loaded
            // events.
            SbList = new List<Storyboard>();

            SbIndex = 0;
            // SbReset holds its end state, so the reset look stays until a slide storyboard
            // changes it.
            SbReset = TryFindResource("ResetAll") as Storyboard;
            SbReset.FillBehavior = FillBehavior.HoldEnd;
            SbDown = TryFindResource("Buttons_DOWN") as Storyboard;
            SbUp = TryFindResource("Buttons_UP") as Storyboard;
            // The order of these additions is the slide order that SbIndex walks through.
            SbList.Add(TryFindResource("Slide1_ON") as Storyboard);
            SbList.Add(TryFindResource("Slide2_ON") as Storyboard);
            SbList.Add(TryFindResource("Slide3_ON") as Storyboard);
            SbList.Add(TryFindResource("Slide4_ON") as Storyboard);
            SbList.Add(TryFindResource("Slide5_ON") as Storyboard);

            // Every slide holds its final frame and calls StopSlide through Sb_Completed when it
            // finishes, which re-enables navigation.
            for (int i = 0; i < SbList.Count; i++)
            {
                Storyboard sb = SbList[i];
                sb.FillBehavior = FillBehavior.HoldEnd;
                sb.Completed += Sb_Completed;
            }
        }


        private void SetAppItemVisibility(string applicationName)
        {
        }

        private void Sb_Completed(object sender, System.EventArgs e)
        {
            StopSlide();
        }

        private void AppDesktopHelpWindow_MouseDown(object sender, MouseButtonEventArgs e)
        {
            // Swallowing the press keeps it from routing to ancestors while the help overlay is
            // shown.
            e.Handled = true;
        }
    }
}
