namespace Framework.UI.Admin
{
    /// <summary>
    /// Configuration for the TC2 Core model; every other setting is the TC1's.
    /// </summary>
    class TC2CoreConfig : TC1Config
    {
        public override string Name { get { return "TC2CORE"; } }
        public override string VerboseName { get { return "TC2 Core"; } }
        public override string LauncherScriptPath { get { return "TC2CORE.xml"; } }
    }
}
