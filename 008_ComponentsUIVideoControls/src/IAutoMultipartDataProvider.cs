namespace Components.UI.VideoControls
{
    /// <summary>
    /// An interface for objects that want to be the data provider for AutoMultipartText
    /// </summary>
    public interface IAutoMultipartDataProvider
    {
        /// <summary>
        /// cursorPos is passed by ref so the provider can move the caret.
        /// </summary>
        string GetText(
            string textPattern,
            string firstMatch,
            ref int cursorPos
            );

    }
}
