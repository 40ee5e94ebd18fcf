namespace Components.UI.VideoControls
{
    public class TeeConfig
    {
        /// <summary>The tee manager of the main (program) outputs.</summary>
        public TeeManager MainTeeMgr { get; } = new TeeManager();
    }
}
