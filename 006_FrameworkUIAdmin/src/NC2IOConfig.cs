namespace Framework.UI.Admin
{
    /// <summary>
    /// Configuration for the NC2 IO model; every other setting is the NC1 IO's.
    /// </summary>
    class NC2IOConfig : NC1IOConfig
    {
        public override string Name { get { return "NC2IO"; } }
        public override string VerboseName { get { return "ZennoNia NC2 IO"; } }
        public override string GenericName { get { return "NC2IO"; } }
    }
}
