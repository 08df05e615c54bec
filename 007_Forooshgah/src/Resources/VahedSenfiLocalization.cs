using System.Resources;

namespace Forooshgah.Resources
{
    /// <summary>Column headers of the branch list (VahedSenfiLocalization.resx).</summary>
    static class VahedSenfiLocalization
    {
        public static ResourceManager ResourceManager { get; } = new ResourceManager(typeof(VahedSenfiLocalization).FullName, typeof(VahedSenfiLocalization).Assembly);
    }
}
