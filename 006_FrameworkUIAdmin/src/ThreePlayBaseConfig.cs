namespace Framework.UI.Admin
{
    /// <summary>
    /// Base for the replay models; each model keeps its own input count, which may be changed
    /// at run time.
    /// </summary>
    public abstract class ThreePlayBaseConfig : ProductConfig
    {
        public abstract int NumInputs { get; set; }
    }
}
