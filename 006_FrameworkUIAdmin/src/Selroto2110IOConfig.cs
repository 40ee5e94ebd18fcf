namespace Framework.UI.Admin
{
    /// <summary>
    /// Configuration for the Selroto 2110 IO module; every other setting is the SDI IO module's.
    /// </summary>
    class Selroto2110IOConfig : SelrotoSDIIOConfig
    {
        public override string Name { get { return "SELROTO_2110_IO"; } }
        public override string VerboseName { get { return "Selroto 2110 IO Module"; } }
        public override string GenericName { get { return "Selroto 2110 IO"; } }
    }
}
