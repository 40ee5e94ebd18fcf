namespace Components.UI.DDR.Interfaces
{
    /// <summary>
    /// A media player that can be switched on and off the main output; its Tag holds the switcher
    /// module it is assigned to.
    /// </summary>
    public interface IDDRSwitchedOnOffMain
    {
        object Tag { get; set; }
    }
}
