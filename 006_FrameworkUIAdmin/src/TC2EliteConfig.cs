namespace Framework.UI.Admin
{
    using FrameWork.Versions.Base.CLR;

    /// <summary>
    /// Configuration for the TC2 Elite model; every other setting is the TC1's.
    /// </summary>
    class TC2EliteConfig : TC1Config
    {
        public override string Name { get { return "TC2ELITE"; } }
        public override ProductType ProductType { get { return ProductType.frameworks_TC2ELITE; } }
        public override string VerboseName { get { return "TC2 Elite"; } }
        public override string LauncherScriptPath { get { return "TC2ELITE.xml"; } }
    }
}
