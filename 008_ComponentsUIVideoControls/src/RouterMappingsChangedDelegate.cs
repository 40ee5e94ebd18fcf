/*
 * Callback taking inputN and outputN plus an array of input names.
 */
namespace Components.UI.VideoControls
{
    public delegate void RouterMappingsChangedDelegate(int inputN, int outputN, string[] inputNames);
}
