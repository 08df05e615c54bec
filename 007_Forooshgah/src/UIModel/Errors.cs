/*
 * Pairs a row number with a text through plain properties that raise no change events; they
 * default to 0 and null.
 */
namespace Forooshgah.UIModel
{
    public class Errors
    {
        int rowNum;
        public int RowNum
        {
            get { return rowNum; }
            set { rowNum = value; }
        }
        string titel;

        public string Titel
        {
            get { return titel; }
            set { titel = value; }
        }
    }
}
