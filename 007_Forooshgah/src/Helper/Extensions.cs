namespace Forooshgah
{
    public static class Extensions
    {
        /// <summary>The role whose permissions the user has; null for no user.</summary>
        public static SMERole GetRole(User user) => user?.Role;
    }
}
