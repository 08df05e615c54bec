using System.Threading;

namespace Commons.Foundation
{
    public static class IdentifierHandler
    {
        private static int lastID;

        /// <summary>
        /// A new number on each read, unique within the process.
        /// </summary>
        public static int NextID
        {
            get { return Interlocked.Increment(ref lastID); }
        }
    }
}
