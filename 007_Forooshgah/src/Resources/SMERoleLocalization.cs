using System.Resources;

namespace Forooshgah.Resources
{
    /// <summary>Column headers of the role list (SMERoleLocalization.resx).</summary>
    static class SMERoleLocalization
    {
        public static ResourceManager ResourceManager { get; } = new ResourceManager(typeof(SMERoleLocalization).FullName, typeof(SMERoleLocalization).Assembly);
    }
}
