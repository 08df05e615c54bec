/*
 * Plain ID and description pair; the byte ID limits values to 0 through 255.
 */
namespace Forooshgah.UIModel
{
    public class DibalSection
    {
        public byte ID { get; set; }
        public string Description { get; set; }
    }
}
