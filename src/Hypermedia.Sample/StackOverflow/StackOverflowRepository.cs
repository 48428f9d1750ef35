using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Hypermedia.Sample.Data;

namespace Hypermedia.Sample.StackOverflow
{
    /// <typeparam name="TEntity">
    /// The generic type of entity.
    /// </typeparam>
    public abstract class StackOverflowRepository<TEntity> : IRepository<TEntity> where TEntity : Entity
    {
        /// <summary>
        /// Entities are indexed once, keyed by their id parsed as an integer. A null or non-numeric
        /// id throws, and so do two entities with the same id, so the repository never holds
        /// duplicates.
        /// </summary>
        protected StackOverflowRepository(IEnumerable<TEntity> entities)
            => Dictionary = entities.ToDictionary();

        /// <summary>
        /// GetByIdAsync returns results in the order of the requested ids and skips unknown ids.
        /// GetAllAsync pages over Values, whose order the dictionary does not define. Both compute
        /// synchronously and never read the cancellation token.
        /// </summary>
        protected IDictionary<int, TEntity> Dictionary { get; }

        /// <summary>
        /// Gets all entities with the given ids.
        /// </summary>
        /// <param name="ids">
        /// A sequence of ids.
        /// </param>
        /// <param name="cancellationToken">
        /// The operation can be cancelled.
        /// </param>
        /// <returns>
        /// The task object representing the result.  Some entities may not be found,
        /// so resulted sequence may contains less items than the given ids.
        /// </returns>
        public Task<IReadOnlyList<TEntity>> GetByIdAsync(
            IReadOnlyList<int> ids,
            CancellationToken cancellationToken = default)
            => Task.FromResult(
                ids
                .Where(id => Dictionary.ContainsKey(id))
                .Select(id => Dictionary[id])
                .ToReadOnlyList());

        /// <summary>
        /// Gets all entities.
        /// </summary>
        /// <param name="predicate">
        /// The condition that entities must satisfy.
        /// </param>
        /// <param name="skip">
        /// The offset of entity to get.  The default is 0.
        /// </param>
        /// <param name="take">
        /// The maximum count of entities to get.  The default is 100.
        /// </param>
        /// <param name="cancellationToken">
        /// The operation can be cancelled.
        /// </param>
        /// <returns>
        /// The task object representing the result.
        /// </returns>
        public Task<IReadOnlyList<TEntity>> GetAllAsync(
            Predicate<TEntity> predicate,
            int skip = 0,
            int take = 100,
            CancellationToken cancellationToken = default)
            => Task.FromResult(
                Dictionary.Values
                .Where(entity => predicate(entity))
                .Skip(skip)
                .Take(take)
                .ToReadOnlyList());
    }
}
