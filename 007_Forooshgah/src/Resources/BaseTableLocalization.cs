using System.Resources;

namespace Forooshgah.Resources
{
    /// <summary>Column headers of the goods and party lists (BaseTableLocalization.resx).</summary>
    static class BaseTableLocalization
    {
        public static ResourceManager ResourceManager { get; } = new ResourceManager(typeof(BaseTableLocalization).FullName, typeof(BaseTableLocalization).Assembly);
    }
}
