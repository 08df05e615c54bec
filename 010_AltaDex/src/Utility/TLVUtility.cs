/*
 * Holds the byte markers that frame packets: ASCII "@@@" before and after the items, with separate
 * send and receive arrays. They stay null until Initialize runs, and TLVManager's constructor
 * calls it.
 */
using System.Text;

namespace AltaDex.Utility
{
    public class TLVUtility
    {
        public static byte[] DataHeader_Send { get; private set; }
        public static byte[] DataFooter_Send { get; private set; }

        public static byte[] DataHeader_Receive { get; private set; }
        public static byte[] DataFooter_Receive { get; private set; }

        public static void Initialize()
        {
            DataHeader_Send = Encoding.ASCII.GetBytes("@@@");
            DataFooter_Send = Encoding.ASCII.GetBytes("@@@");

            DataHeader_Receive = Encoding.ASCII.GetBytes("@@@");
            DataFooter_Receive = Encoding.ASCII.GetBytes("@@@");
        }
    }
}
