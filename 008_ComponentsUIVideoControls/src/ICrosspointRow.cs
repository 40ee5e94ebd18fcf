namespace Components.UI.VideoControls
{
    /// <summary>
    /// A restricted interface on Crosspoint.CrosspointRow, for use when wanting to refer to 1 single row of 
    /// a Crosspoint.xaml
    /// </summary>
    public interface ICrosspointRow
    {
        /// <summary>
        /// The name shown for the row.
        /// </summary>
        string DisplayName { get; set; }
    }
}
