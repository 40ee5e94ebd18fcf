namespace Framework.UI.Admin
{
    /// <summary>
    /// Configuration for the NC1 IO model with IP inputs; every other setting is the NC1 IO's.
    /// </summary>
    class NC1IOIPConfig : NC1IOConfig
    {
        public override string Name { get { return "NC1IOIP"; } }
        public override string VerboseName { get { return "ZennoNia NC1 IO IP"; } }
    }
}
