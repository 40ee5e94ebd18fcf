namespace Framework.UI.Admin
{
    /// <summary>
    /// Where the user's details go when a licence is created: to ZennoNia only, or to every partner too.
    /// </summary>
    public enum UserInfoDestination
    {
        ZennoNia,
        All
    }
}
