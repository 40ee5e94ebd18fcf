namespace Components.UI.AudioMixer
{
    /// <summary>
    /// The view model of the configuration panel's routing mask grid.
    /// </summary>
    public class MaskedViewModel2d
    {
    }
}
