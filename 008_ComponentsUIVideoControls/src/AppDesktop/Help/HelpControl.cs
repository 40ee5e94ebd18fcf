/*
 * Plays a sequence of slide storyboards found in the control's own resources, and forward and
 * backward commands step through them. On Loaded it collects resources whose string key starts
 * with "Slide", orders them by the number KeyTarget parses from the key, and starts the first one
 * together with the "Buttons_DOWN" storyboard. Each slide's Completed event runs StopSlide, which
 * sets the forward and backward opacities for the current position and plays "Buttons_UP". While a
 * slide is playing, the navigation commands do nothing. Becoming visible replays the current
 * slide, and Unloaded plays "ResetAll" and returns to slide 0.
 */
using Components.UI.VideoControls.Interfaces;
using FrameWork.Communication3.CLR;
using FrameWork.Versions.Base.CLR;
using FrameWork.Versions.CLR;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Input;
using System.Windows.Media.Animation;

namespace Components.UI.VideoControls.AppDesktop.Help
{
    public abstract class HelpControl : System.Windows.Controls.UserControl
    {
        /// <summary>
        /// Slide storyboards in ascending order of parsed index; cleared and rebuilt on every
        /// Loaded.
        /// </summary>
        private readonly List<Storyboard> m_sbList = new List<Storyboard>();

        /// <summary>
        /// Position of the current slide in m_sbList; the handlers clamp it into 0..Count-1 before
        /// indexing.
        /// </summary>
        private int m_sbIndex = 0;
        /// <summary>
        /// True from BeginSlide until StopSlide; while it is set, the forward and backward commands
        /// return without moving.
        /// </summary>
        private bool m_sbIsPlaying = false;
        /// <summary>
        /// Looked up by key on Loaded with TryFindResource, so each stays null if its resource is
        /// absent.
        /// </summary>
        private Storyboard m_sbDown;
        private Storyboard m_sbUp;
        private Storyboard m_sbReset;

        /// <summary>
        /// Static, but every constructor assigns new commands, so these fields hold the commands of
        /// the most recently constructed instance.
        /// </summary>
        public static RoutedCommand ForwardCommand;
        public static RoutedCommand BackwardCommand;

        #region Dependency Properties
        // -----------------------------------------------
        // IsBlueProduct
        // -----------------------------------------------
        /// <summary>
        /// Dependency property
        /// </sumamry>
        public static readonly DependencyProperty IsBlueProductProperty =
              DependencyProperty.Register("IsBlueProduct", typeof(bool), typeof(HelpControl),
               new PropertyMetadata(false));
        // -----------------------------------------------
        // IsOrangeProduct
        // -----------------------------------------------
        /// <summary>
        /// Dependency property
        /// </sumamry>
        public static readonly DependencyProperty IsOrangeProductProperty =
              DependencyProperty.Register("IsOrangeProduct", typeof(bool), typeof(HelpControl),
               new PropertyMetadata(false));
        // -----------------------------------------------
        // ForwardOpacity
        // -----------------------------------------------
        /// <summary>
        /// Dependency property
        /// </sumamry>
        public static readonly DependencyProperty ForwardOpacityProperty =
              DependencyProperty.Register("ForwardOpacity", typeof(double), typeof(HelpControl),
               new PropertyMetadata(1.0));

        /// <summary>
        /// Set by StopSlide: 0 on the last slide and 1 otherwise. It starts at 1.0 until the first
        /// StopSlide.
        /// </summary>
        public double ForwardOpacity
        {
            get
            {
                return (double)GetValue(ForwardOpacityProperty);
            }
            set
            {
                SetValue(ForwardOpacityProperty, value);
            }
        }
        // -----------------------------------------------
        // BackwardOpacity
        // -----------------------------------------------
        /// <summary>
        /// Dependency property
        /// </sumamry>
        public static readonly DependencyProperty BackwardOpacityProperty =
              DependencyProperty.Register("BackwardOpacity", typeof(double), typeof(HelpControl),
               new PropertyMetadata(1.0));

        /// <summary>
        /// Set by StopSlide: 0 on the first slide and 1 otherwise. With a single slide the
        /// first-slide case wins, giving forward 1 and backward 0.
        /// </summary>
        public double BackwardOpacity
        {
            get
            {
                return (double)GetValue(BackwardOpacityProperty);
            }
            set
            {
                SetValue(BackwardOpacityProperty, value);
            }
        }
        // ------------------- - -----------------------------
        // ApplicationTag
        // -----------------------------------------------
        /// <sumarry>
        /// Dependency property
        /// </sumamry>
        public static readonly DependencyProperty ApplicationTagProperty =
                DependencyProperty.Register("ApplicationTag", typeof(string), typeof(HelpControl),
                    new PropertyMetadata(null));
        // ------------------- - -----------------------------
        // ApplicationName
        // -----------------------------------------------
        /// <sumarry>
        /// Dependency property
        /// </sumamry>
        public static readonly DependencyProperty ApplicationNameProperty =
                DependencyProperty.Register("ApplicationName", typeof(string), typeof(HelpControl),
                    new PropertyMetadata(null));
        public string ApplicationName
        {
            get
            {
                return (string)GetValue(ApplicationNameProperty);
            }
            set
            {
                SetValue(ApplicationNameProperty, value);
            }
        }
        public string ApplicationTag
        {
            get
            {
                return (string)GetValue(ApplicationTagProperty);
            }
            set
            {
                SetValue(ApplicationTagProperty, value);
            }
        }
        #endregion // Dependency Properties

        #region Orange product
        // -----------------------------------------------
        // IsTC1PRO
        // -----------------------------------------------
        /// <summary>
        /// Dependency property
        /// </sumamry>
        public static readonly DependencyProperty IsTC1PROProperty =
             DependencyProperty.Register("IsTC1PRO", typeof(bool), typeof(HelpControl),
              new PropertyMetadata(false));

        /// <summary>
        /// The constructor sets this only for ProductType.PdsOrange_TC1 and never clears it.
        /// </summary>
        public bool IsTC1PRO
        {
            get
            {
                return (bool)GetValue(IsTC1PROProperty);
            }
            set
            {
                SetValue(IsTC1PROProperty, value);
            }
        }
        #endregion

        public HelpControl()
        {
            // Makes XAML bindings resolve against this control's own dependency properties.
            DataContext = this;
            Loaded += HelpControl_Loaded;
            Unloaded += HelpControl_Unloaded;
            MouseDown += HelpControl_MouseDown;
            IsVisibleChanged += HelpControl_IsVisibleChanged;

            // The bindings below use the commands just created, so each instance handles the
            // commands it created itself.
            ForwardCommand = new RoutedCommand("ForwardCommand", this.GetType());
            BackwardCommand = new RoutedCommand("BackwardCommand", this.GetType());
            CommandBindings.Add(new CommandBinding(HelpControl.ForwardCommand, GoForward_Click));
            CommandBindings.Add(new CommandBinding(HelpControl.BackwardCommand, GoBackward_Click));

            // The blue and orange flags are always opposites, read once at construction from
            // ProcessOrchestrator.IsOrangeProduct.
            SetValue(IsBlueProductProperty, !(ProcessOrchestrator.IsOrangeProduct));
            SetValue(IsOrangeProductProperty, ProcessOrchestrator.IsOrangeProduct);

            if (Access.ProductType() == ProductType.PdsOrange_TC1)
            {
                IsTC1PRO = true;
            }
        }

        /// <summary>
        /// Always restarts from m_sbList[0] regardless of m_sbIndex, and requires Loaded to have
        /// filled the list, since indexing an empty list throws.
        /// </summary>
        public void StartAnimation()
        {
            BeginStoryboard(m_sbList[0]);
            BeginSlide();
        }

        /// <summary>
        /// Marks a slide as playing, which blocks navigation until the slide's Completed event
        /// reaches StopSlide.
        /// </summary>
        public void BeginSlide()
        {
            BeginStoryboard(m_sbDown);
            m_sbIsPlaying = true;
        }

        /// <summary>
        /// Example with four slides: index 0 gives forward 1 and backward 0; index 3 gives forward
        /// 0 and backward 1; index 1 or 2 gives both 1.
        /// </summary>
        public void StopSlide()
        {
            if (m_sbIndex == 0)
            {
                ForwardOpacity = 1;
                BackwardOpacity = 0;
            }
            else if (m_sbIndex == m_sbList.Count - 1)
            {
                ForwardOpacity = 0;
                BackwardOpacity = 1;

            }
            else
            {
                ForwardOpacity = 1;
                BackwardOpacity = 1;
            }

            
            BeginStoryboard(m_sbUp);
            m_sbIsPlaying = false;
        }

        /// <summary>
        /// Does nothing, not even resetting the index, when no ResetAll storyboard was found.
        /// </summary>
        public void ResetAnimation()
        {
            if (m_sbReset == null)
                return;
            
            m_sbReset.Begin();
            // StopSlide runs before the index returns to 0, so its opacities follow the slide that
            // was current.
            StopSlide();

            m_sbIndex = 0;
        }

        /// <summary>
        /// On becoming visible, replays the current slide so the view matches m_sbIndex.
        /// </summary>
        private void HelpControl_IsVisibleChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            if(this.IsVisible)
            {
                if( m_sbList != null && m_sbList.Count > 0)
                {
                    // Clamps the index in case the list changed size since it was last set.
                    m_sbIndex = Math.Max(0,Math.Min(m_sbIndex,m_sbList.Count -1));
                    // HoldEnd keeps the slide's final frame on screen after it completes.
                    m_sbList[m_sbIndex].FillBehavior = FillBehavior.HoldEnd;
                    BeginStoryboard(m_sbList[m_sbIndex]);
                    BeginSlide();
                }

            }
        }

        private void GoForward_Click(object sender, ExecutedRoutedEventArgs e)
        {
            // Marked handled before the guards, so even ignored commands stop routing here.
            e.Handled = true;

            if (m_sbIsPlaying || m_sbList.Count < 1)
                return;

            // Already on the last slide: stay. Example with 3 slides: index 1 goes to 2 and plays
            // m_sbList[2], while index 2 returns here.
            if (m_sbIndex == m_sbList.Count - 1)
                return;

            m_sbIndex = Math.Max(0, Math.Min(m_sbIndex, m_sbList.Count - 1));
            m_sbIndex++;

            m_sbIndex = Math.Max(0, Math.Min(m_sbIndex, m_sbList.Count - 1));
            Storyboard item = m_sbList[m_sbIndex];
            BeginStoryboard(item);
            BeginSlide();
        }

        private void GoBackward_Click(object sender, ExecutedRoutedEventArgs e)
        {
            e.Handled = true;

            if (m_sbIsPlaying || m_sbList.Count < 1)
                return;

            // There is no first-slide guard. At index 0 the decrement gives -1, which the clamp
            // below turns back into 0, so slide 0 is replayed.
            m_sbIndex = Math.Max(0, Math.Min(m_sbIndex, m_sbList.Count - 1));
            m_sbIndex--;

            m_sbIndex = Math.Max(0, Math.Min(m_sbIndex, m_sbList.Count - 1));
            Storyboard item = m_sbList[m_sbIndex];
            BeginStoryboard(item);
            BeginSlide();

        }

        private void HelpControl_Unloaded(object sender, RoutedEventArgs e)
        {
            // Leaves the slides at their reset state and index 0 for the next Loaded.
            ResetAnimation();
        }

        private void HelpControl_MouseDown(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {

            // Marks mouse presses as handled so they do not bubble to the parent elements.
            e.Handled = true;
        }

        void HelpControl_Loaded(object sender, RoutedEventArgs e)
        {
            // Clearing first keeps repeated Loaded events from appending a second copy of the
            // slides.
            m_sbList.Clear();
            m_sbIndex = 0;

            m_sbReset = TryFindResource("ResetAll") as Storyboard;
            // HoldEnd keeps the reset state after ResetAll finishes.
            if (m_sbReset != null)
                m_sbReset.FillBehavior = FillBehavior.HoldEnd;

            m_sbDown = TryFindResource("Buttons_DOWN") as Storyboard;
            m_sbUp = TryFindResource("Buttons_UP") as Storyboard;

            // Keys that KeyTarget cannot parse get Index -1, so they sort ahead of the numbered
            // slides.
            List<KeyTarget> keys = GetSlideStoryboards().OrderBy(x => x.Index).ToList();
            m_sbList.AddRange(keys.Select(x => x.Storyboard));
            m_sbList.ForEach(x=>
            {
                // Each completed slide calls StopSlide, which clears the playing flag and
                // re-enables navigation.
                x.Completed += Sb_Completed;
                x.FillBehavior = FillBehavior.HoldEnd;
            });
            // Needs at least one Slide resource, because indexing an empty list throws.
            BeginStoryboard(m_sbList[0]);
            BeginSlide();
        }

        /// <summary>
        /// Only string keys that begin with "Slide" are taken; keys of any other type are skipped.
        /// </summary>
        private List<KeyTarget> GetSlideStoryboards()
        {
            List<KeyTarget> keys = new List<KeyTarget>();

            foreach (object key in Resources.Keys)
            {
                string sKey = key as string;
                if (sKey != null && sKey.StartsWith("Slide"))
                    keys.Add(new KeyTarget(sKey, Resources));
            }


            return keys;
        }

        private void Sb_Completed(object sender, EventArgs e)
        {
            StopSlide();
        }

    }
}
