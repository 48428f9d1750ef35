using System;
using System.Collections.Generic;
using System.Linq;

namespace Hypermedia.Sample
{
    /// <summary>
    /// Provides extension methods for <see cref="IEnumerable{T}"/>.
    /// </summary>
    public static class EnumerableExtensions
    {
        /// <summary>
        /// Returns a list that contains the elements from the input sequence returned by a projection function.
        /// </summary>
        /// <typeparam name="TSource">
        /// Input sequence element type.
        /// </typeparam>
        /// <typeparam name="TResult">
        /// Output sequence element type.
        /// </typeparam>
        /// <param name="source">
        /// The input sequence to map.
        /// </param>
        /// <param name="selector">
        /// The projection function.
        /// </param>
        /// <returns>
        /// A list that contains the elements from the input sequence returned by a projection function.
        /// </returns>
        /// <exception cref="ArgumentNullException">
        /// The <paramref name="source"/> or <paramref name="selector"/> is <c>null</c>.
        /// </exception>
        public static IReadOnlyList<TResult> SelectList<TSource, TResult>(this IEnumerable<TSource> source,
            Func<TSource, TResult> selector)
            => (source ?? throw new ArgumentNullException(nameof(source)))
                .Select(selector)
                .ToList();

        /// <summary>
        /// Returns a list that contains distinct elements from the input sequence returned by a projection function.
        /// </summary>
        /// <typeparam name="TSource">
        /// Input sequence element type.
        /// </typeparam>
        /// <typeparam name="TResult">
        /// Output sequence element type.
        /// </typeparam>
        /// <param name="source">
        /// The input sequence to map.
        /// </param>
        /// <param name="selector">
        /// The projection function.
        /// </param>
        /// <returns>
        /// A list that contains distinct elements from the input sequence returned by a projection function.
        /// </returns>
        /// <exception cref="ArgumentNullException">
        /// The <paramref name="source"/> or <paramref name="selector"/> is <c>null</c>.
        /// </exception>
        public static IReadOnlyList<TResult> SelectDistinctList<TSource, TResult>(this IEnumerable<TSource> source,
            Func<TSource, TResult> selector)
            => (source ?? throw new ArgumentNullException(nameof(source)))
                .Select(selector)
                .Distinct()
                .ToList();

        /// <summary>
        /// Converts a <see cref="IEnumerable{T}"/> to <see cref="IReadOnlyList{T}"/>.
        /// </summary>
        /// <typeparam name="TSource">
        /// Input sequence element type.
        /// </typeparam>
        /// <param name="source">
        /// The input sequence to map.
        /// </param>
        /// <returns>
        /// A list that contains the elements from the given <c>source</c>.
        /// </returns>
        /// <exception cref="ArgumentNullException">
        /// The <paramref name="source"/> is <c>null</c>.
        /// </exception>
        public static IReadOnlyList<TSource> ToReadOnlyList<TSource>(this IEnumerable<TSource> source)
            => source == null
                ? throw new ArgumentNullException(nameof(source))
                : source.ToList();
    }
}
