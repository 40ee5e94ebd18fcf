namespace Framework.UI.Admin
{
    /// <summary>
    /// Configuration for the Selroto 2110 IO software; every other setting is the SDI IO software's.
    /// </summary>
    class Viz2110IOSwConfig : VizSDIIOSwConfig
    {
        public override string Name { get { return "SELROTO_2110_IO_SW"; } }
        public override string VerboseName { get { return "Selroto 2110 IO Software"; } }
        public override string GenericName { get { return "Selroto 2110 IO"; } }
    }
}
