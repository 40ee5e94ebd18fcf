namespace Components.UI.VideoControls
{
    /// <summary>
    /// Interface for objects that want to be the data providers for AutoAppendTextBox
    /// </summary>
    public interface IAutoAppendDataProvider
    {
        /// <summary>
        /// Per the parameter note, firstMatch is empty rather than absent when nothing matches.
        /// </summary>
        string GetAppendText(
            string textPattern,   // the pattern OFF which we should be matching. Could be like 'SUPER_SHOT_*'.
            string firstMatch     // first string that matches a the pattern. If no matches, this will be empty.
            );

    }
}
