/*
 * Computes the Verhoeff check digit over a string of decimal digits, using fixed group,
 * permutation and inverse tables.
 */
namespace SaleTaxUtility
{
    /// <summary>
    /// Verhoeff check digit over a string of decimal digits.
    /// </summary>
    public static class Verhoeff
    {
        // Multiplication table of the dihedral group D5.
        private static readonly int[,] d =
        {
            { 0, 1, 2, 3, 4, 5, 6, 7, 8, 9 },
            { 1, 2, 3, 4, 0, 6, 7, 8, 9, 5 },
            { 2, 3, 4, 0, 1, 7, 8, 9, 5, 6 },
            { 3, 4, 0, 1, 2, 8, 9, 5, 6, 7 },
            { 4, 0, 1, 2, 3, 9, 5, 6, 7, 8 },
            { 5, 9, 8, 7, 6, 0, 4, 3, 2, 1 },
            { 6, 5, 9, 8, 7, 1, 0, 4, 3, 2 },
            { 7, 6, 5, 9, 8, 2, 1, 0, 4, 3 },
            { 8, 7, 6, 5, 9, 3, 2, 1, 0, 4 },
            { 9, 8, 7, 6, 5, 4, 3, 2, 1, 0 }
        };

        // Position permutations.
        private static readonly int[,] p =
        {
            { 0, 1, 2, 3, 4, 5, 6, 7, 8, 9 },
            { 1, 5, 7, 6, 2, 8, 3, 0, 9, 4 },
            { 5, 8, 0, 3, 7, 9, 6, 1, 4, 2 },
            { 8, 9, 1, 6, 0, 4, 3, 5, 2, 7 },
            { 9, 4, 5, 3, 1, 2, 6, 8, 7, 0 },
            { 4, 2, 8, 6, 5, 7, 3, 9, 0, 1 },
            { 2, 7, 9, 3, 8, 0, 6, 4, 1, 5 },
            { 7, 0, 4, 6, 9, 1, 3, 2, 5, 8 }
        };

        private static readonly int[] inv = { 0, 4, 3, 2, 1, 5, 6, 7, 8, 9 };

        /// <summary>
        /// Reads the digits from right to left, using permutation (i + 1) % 8 because the check
        /// digit will take position 0. For "236": 6 gives 3, 3 gives 1, 2 gives 2, and inv[2]
        /// yields "3". An empty string yields "0". A character outside '0'–'9' indexes outside the
        /// table and throws IndexOutOfRangeException.
        /// </summary>
        public static string generateVerhoeff(string num)
        {
            var c = 0;
            for (var i = 0; i < num.Length; i++)
            {
                c = d[c, p[(i + 1) % 8, num[num.Length - 1 - i] - '0']];
            }

            return inv[c].ToString();
        }
    }
}
