// Stand-in for the switcher library's manager of the SDI audio of vertical (portrait) columns (outside code): plain state.
namespace Components.UI.Switcher
{
    public class SDIAudioManager
    {
        public SDIAudioManager(int verticalColumns)
        {
            VerticalColumns = verticalColumns;
        }

        public int VerticalColumns { get; }
        public object AudioMixer { get; set; }
    }
}
