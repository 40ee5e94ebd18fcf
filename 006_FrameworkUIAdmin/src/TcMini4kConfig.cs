namespace Framework.UI.Admin
{
    using FrameWork.Versions.Base.CLR;

    /// <summary>
    /// Configuration for the TCMINI4K model; every other setting is the TCMINIX model's.
    /// </summary>
    class TcMini4kConfig : TCMiniXConfig
    {
        public override string Name { get { return "TCMINI4K"; } }
        public override ProductType ProductType { get { return ProductType.Mini4k; } }
        public override string VerboseName { get { return "TCMINI4K"; } }
        public override string LauncherScriptPath { get { return "TCMini4K.xml"; } }
    }
}
