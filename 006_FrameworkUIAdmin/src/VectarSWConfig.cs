namespace Framework.UI.Admin
{
    /// <summary>
    /// Configuration for the software-only Vectar, picked by name on a software-only machine.
    /// </summary>
    class VectarSWConfig : VectarConfig
    {
        public override string Name { get { return "Vectar_SW"; } }
        public override string VerboseName { get { return "Vectar_SW"; } }
        public override string LauncherScriptPath { get { return "Vectar_SW.xml"; } }
    }
}
