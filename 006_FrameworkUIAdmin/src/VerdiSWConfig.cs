namespace Framework.UI.Admin
{
    /// <summary>
    /// Configuration for the software-only Verdi, picked by name on a software-only machine.
    /// </summary>
    class VerdiSWConfig : VerdiConfig
    {
        public override string Name { get { return "Verdi_SW"; } }
        public override string VerboseName { get { return "Verdi Software"; } }
        public override string LauncherScriptPath { get { return "Verdi_SW.xml"; } }
    }
}
