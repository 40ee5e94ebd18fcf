namespace Framework.UI.Admin
{
    using FrameWork.Versions.Base.CLR;

    /// <summary>
    /// Configuration for the Verdi model: the Vectar's capabilities, with its own theme and configuration tool.
    /// </summary>
    class VerdiConfig : VectarConfig
    {
        public override string Name { get { return "Verdi"; } }
        public override ProductType ProductType { get { return ProductType.frameworks_VERDI; } }
        public override string VerboseName { get { return "Verdi"; } }
        public override string GenericName { get { return "Verdi"; } }

        public override bool CanRunVerdiConfigTool { get { return true; } }
        public override Theme VisualTheme { get { return Theme.Verdi; } }

        public override string LauncherScriptPath { get { return "Verdi.xml"; } }
    }
}
