/*
 * Builds every combination that takes one item from each inner sequence, keeping the inner
 * sequences' order.
 */
using Mercury.Framework;
using System.Collections.Generic;
using System.Linq;

namespace Forooshgah.ViewModel
{
    public static class EnumerableExtensions
    {
        public static IEnumerable<IEnumerable<T>> CartesianProduct<T>(this IEnumerable<IEnumerable<T>> source)
        {
            // The seed holds one empty combination, so an empty source yields a single empty
            // combination.
            IEnumerable<IEnumerable<T>> emptyProduct = new[] { Enumerable.Empty<T>() };

            // For example, {{1,2},{3}} gives {1,3} and {2,3}, while any empty inner sequence makes
            // the result empty.
            return source.Aggregate(
                emptyProduct,
                (accumulator, sequence) =>

                    from accseq in accumulator
                    from item in sequence
                    select accseq.Concat(new[] { item }));
        }
    }
}
