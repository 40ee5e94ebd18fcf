/*
 * Keeps one input's timecode source in step with the production clock and with a per-input "use
 * embedded timecode" flag. The constructor reads the flag from the session handler and subscribes
 * to the clock model. A changed flag or a ClockType change runs SetupTimecodeInputFc4, which sets
 * the input's Source and SourceNum and writes the flag back to the session. The finalizer removes
 * the clock subscription.
 */
using System;
using System.ComponentModel;

using Components.UI.Config;
using FrameWork.Data.Timecode.Input;

namespace Modules2.Replay.WPF
{
    public class TimecodeInputConfig : INotifyPropertyChanged
    {
        /// <summary>
        /// Starts false, so a stored false in the constructor changes nothing and runs no setup;
        /// only a stored true triggers the first setup.
        /// </summary>
        private bool m_use_embedded_timecode = false;

        public TimecodeInputConfig(int input_no, Input input, ProductionClockModel clockModel)
        {
            InputNum = input_no;
            Input = input;
            ProductionClockModel = clockModel;

            ProductionClockModel.PropertyChanged += OnProductionClockPropertyChanged;

            //Get use embedded tc from input
            string m_use_embedded_tc_string = SessionHandler.GetSessionHandler().GetAttribute("UseEmbeddedTimecodeFromSource_" + input_no);
            // Boolean.Parse accepts only true or false text, ignoring case, and throws on anything
            // else; an empty or missing attribute means false.
            UseEmbeddedTimecode = (!string.IsNullOrEmpty(m_use_embedded_tc_string)) ? Boolean.Parse(m_use_embedded_tc_string) : false;
        }

        ~TimecodeInputConfig()
        {
            ProductionClockModel.PropertyChanged -= OnProductionClockPropertyChanged;
        }

        private void OnProductionClockPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (e == null)
            {
                return;
            }

            // Only a ClockType change re-applies the source.
            if (e.PropertyName == "ClockType")
            {
                SetupTimecodeInputFc4();
            }
        }

        public int InputNum { get; set; }
        public Input Input { get; set; }
        public ProductionClockModel ProductionClockModel { get; set; }

        public bool UseEmbeddedTimecode
        {
            get
            {
                return m_use_embedded_timecode;
            }
            set
            {
                // An unchanged value returns early, so no notification or setup runs.
                if (value == m_use_embedded_timecode)
                {
                    return;
                }
                m_use_embedded_timecode = value;
                NotifyPropertyChanged("UseEmbeddedTimecode");
                SetupTimecodeInputFc4();
            }
        }

        /// <summary>
        /// Embedded timecode uses this input's own number as a SERVER source. Otherwise the clock
        /// type decides: the system clock gives DEFAULT with -1, and a clock numbered the same as
        /// this input gives SERVER (input 2 with clock 2). Any other number gives NTP with that
        /// number.
        /// </summary>
        private void SetupTimecodeInputFc4()
        {
            if (Input == null)
            {
                return;
            }
            if (!UseEmbeddedTimecode)
            {
                ClockSourceType clock_source_type =
                    ProductionClockModel.GetValueFromDescription<ClockSourceType>(this.ProductionClockModel.ClockType);
                int clock_source_int = (int)clock_source_type;
                if (clock_source_type == ClockSourceType.eSystemclock)
                {
                    Input.Source = configuration.Types.e_timecode_source.DEFAULT;
                    Input.SourceNum = -1;
                }
                else if (clock_source_int == InputNum)
                {
                    Input.Source = configuration.Types.e_timecode_source.SERVER;
                    Input.SourceNum = clock_source_int;
                }
                else
                {
                    Input.Source = configuration.Types.e_timecode_source.NTP;
                    Input.SourceNum = clock_source_int;
                }
            }
            else
            {
                Input.Source = configuration.Types.e_timecode_source.SERVER;
                Input.SourceNum = InputNum;
            }
            //Save Session State
            SessionHandler.GetSessionHandler().SetAttribute("UseEmbeddedTimecodeFromSource_" + InputNum, m_use_embedded_timecode.ToString(), true);
        }

        public event PropertyChangedEventHandler PropertyChanged;
        private void NotifyPropertyChanged(String info)
        {
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(info));
            }
        }
    }
}
