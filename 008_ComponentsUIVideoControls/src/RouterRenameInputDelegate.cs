namespace Components.UI.VideoControls
{
    /// <summary>
    /// Callback delegate to be used with RouterMappingsChangedNotifier.RecurseData
    /// when being asked to RenameInput.
    /// </summary>
    /// <param name="hwInputNo">the hardware input number, i.e. Black = 0, etc.</param>
    /// <param name="swLongName">the long, natural language name of the input</param>
    /// <param name="swShortName">the shortened version of the natural language name</param>
    /// <param name="audioLongName">the long name for audio version</param>
    public delegate void RouterRenameInputDelegate(
        int hwInputNo,
        string swLongName,
        string swShortName,
        string audioLongName);
}
