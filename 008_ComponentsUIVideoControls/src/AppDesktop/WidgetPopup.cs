using System;
using System.Windows;
using System.Windows.Controls.Primitives;
using Components.UI.Config;
using Components.UI.Shortcuts;

namespace Components.UI.VideoControls.AppDesktop
{
    /// <summary>
    /// The popup over a running app holding its widget (live, colour group, relearn, assign callers,
    /// help). The chosen colour group is kept in the session under the app.
    /// </summary>
    public class WidgetPopup : Popup
    {
        private readonly AppModel m_model;
        private readonly AppDesktopWidgetControl m_widget;
        private ColorGroup m_selectedColorGroup = ColorGroup.NONE;
        private bool m_isLive;
        private bool m_keepOpen;

        static WidgetPopup()
        {
            IsOpenProperty.OverrideMetadata(typeof(WidgetPopup), new FrameworkPropertyMetadata(false, null, (d, value) => ((WidgetPopup)d).m_keepOpen ? true : value));
        }

        public WidgetPopup(AppModel model)
        {
            m_model = model;
            m_widget = new AppDesktopWidgetControl(model);
            Child = m_widget;
            m_widget.IsLiveChanged += (s, e) => IsLiveChanged?.Invoke(this, e);
            m_widget.RelearnRequested += (s, e) => RelearnRequested?.Invoke(this, e);
            m_widget.ColorGroupClicked += (s, e) => SelectedColorGroup = e;
            m_widget.AssignCallersRequested += (s, e) =>
            {
                if (!string.IsNullOrEmpty(m_model.ShortcutPrefix))
                {
                    var shortcut = m_model.ShortcutPrefix + "_assign_inputs";
                    Shortcuts.Shortcuts.GetShortcuts()?.TriggerShortcut(shortcut, new ShortcutEventArgs { ShortcutName = shortcut });
                }
            };
        }

        public event EventHandler<bool> IsLiveChanged;

        public event EventHandler RelearnRequested;

        public RunningProcess RunningProcess { get; set; }

        /// <summary>While set, the popup stays open whatever closes it (the app is live).</summary>
        public bool KeepOpen
        {
            get => m_keepOpen;
            set
            {
                m_keepOpen = value;
                CoerceValue(IsOpenProperty);
            }
        }

        public bool IsLive
        {
            get => m_isLive;
            set
            {
                m_isLive = value;
                m_widget.IsLive = value;
            }
        }

        public double GetWidgetWidth => m_widget.ActualWidth;

        public ColorGroup SelectedColorGroup
        {
            get => m_selectedColorGroup;
            set
            {
                m_selectedColorGroup = value;
                m_widget.SetColorGroup(value);
                if (!string.IsNullOrEmpty(m_model.FC4Name))
                {
                    SessionHandler.GetSessionHandler().SetAttribute("color_group", value.ToString(), $"{m_model.FC4Name.ToLower().Replace('\\', '-')}_app", true);
                }
            }
        }
    }
}
