using System;
using System.Collections.Generic;
using System.Linq;
using Hypermedia.Sample.Data;

namespace Hypermedia.Sample
{
    /// <summary>
    /// Provides extension methods for <see cref="Entity"/>.
    /// </summary>
    public static class EntityExtensions
    {
        /// <summary>
        /// Converts a <see cref="IEnumerable{T}"/> to <see cref="IDictionary{K,V}"/>
        /// where the key is <see cref="int"/> and value is <typeparamref name="TEntity"/>.
        /// </summary>
        /// <typeparam name="TEntity">
        /// The generic type of entity.
        /// </typeparam>
        /// <param name="source">
        /// Input sequence to map.
        /// </param>
        /// <returns>
        /// A dictionary that where the key is <see cref="int"/> and value is <typeparamref name="TEntity"/>.
        /// </returns>
        /// <exception cref="ArgumentNullException">
        /// The <paramref name="source"/> is <c>null</c>.
        /// </exception>
        public static IDictionary<int, TEntity> ToDictionary<TEntity>(
            this IEnumerable<TEntity> source)
            where TEntity : Entity
            => (source ?? throw new ArgumentNullException(nameof(source)))
                .ToDictionary(k => int.Parse(k.id), v => v);
    }
}
