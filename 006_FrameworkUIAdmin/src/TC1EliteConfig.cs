namespace Framework.UI.Admin
{
    /// <summary>
    /// Configuration for the TC1 Elite model; every other setting is the TC1's.
    /// </summary>
    class TC1EliteConfig : TC1Config
    {
        public override string Name { get { return "TC1ELITE"; } }
        public override string VerboseName { get { return "TC1 Elite"; } }
        public override string LauncherScriptPath { get { return "TC1ELITE.xml"; } }
    }
}
