/*
 * Holds a pair of event triggers for a live panel button, one for the on state and one for the off
 * state, both named and globally enabled in the constructor. SelectedOnEvent and SelectedOffEvent
 * take a GUID string and write it as the matching trigger's ID, with "[none]" or an empty value
 * mapping to Guid.Empty. TriggerOnEvent and TriggerOffEvent run the matching trigger and pass back
 * its result.
 */
using System;
using Framework.UI.Video.Events;
using Framework.UI.Video.Macros;

namespace Components.UI.VideoControls.LivePanel
{
    public class LivePanelButtonMacros
    {
        private LivePanelButtonsEventTrigger m_OnEventTrigger;

        private LivePanelButtonsEventTrigger m_OffEventTrigger;


        private string _selectedOnEvent;

        /// <summary>
        /// Any non-empty value other than "[none]" must parse as a Guid; otherwise the Guid
        /// constructor throws before either the ID or the stored value changes.
        /// </summary>
        public string SelectedOnEvent
        {
            get => _selectedOnEvent;
            set
            {
                // "[none]" or an empty value clears the trigger ID to Guid.Empty and stores that
                // value, so the getter no longer returns the earlier selection.
                string _noneOption = "[none]";
                if(!string.IsNullOrEmpty(value) && value != _noneOption)
                {
                    m_OnEventTrigger.ID = new Guid(value);

                    _selectedOnEvent = value;
                }
                else
                {
                    m_OnEventTrigger.ID = Guid.Empty;

                    _selectedOnEvent = value;
                }
            }
        }

        private string _selectedOffEvent;

        /// <summary>
        /// Follows the same rules as SelectedOnEvent, but for the off trigger.
        /// </summary>
        public string SelectedOffEvent
        {
            get => _selectedOffEvent;
            set
            {
                string _noneOption = "[none]";
                if (!string.IsNullOrEmpty(value) && value != _noneOption)
                {
                    m_OffEventTrigger.ID = new Guid(value);

                    _selectedOffEvent = value;
                }
                else
                {
                    m_OffEventTrigger.ID = Guid.Empty;

                    _selectedOffEvent = value;
                }
            }
        }

        public LivePanelButtonMacros()
        {
            m_OffEventTrigger = new LivePanelButtonsEventTrigger(){ Name = "OffEvent", IsGloballyEnabled = true };
            m_OnEventTrigger = new LivePanelButtonsEventTrigger(){ Name = "OnEvent", IsGloballyEnabled = true };
        }

        /// <summary>
        /// Both selections become "[none]", which sets both trigger IDs to Guid.Empty.
        /// </summary>
        public void RestoreDefaults()
        {
            SelectedOnEvent = "[none]";
            SelectedOffEvent = "[none]";
        }

        /// <summary>
        /// Returns false when no trigger exists, and otherwise whatever Execute reports.
        /// </summary>
        public bool TriggerOnEvent()
        {
            bool returnValue = false;
            if(m_OnEventTrigger != null)
            {
                returnValue = m_OnEventTrigger.Execute();
            }

            return returnValue;
        }

        public bool TriggerOffEvent()
        {
            bool returnValue = false;
            if (m_OffEventTrigger != null)
            {
                returnValue = m_OffEventTrigger.Execute();
            }

            return returnValue;
        }
    }
}
