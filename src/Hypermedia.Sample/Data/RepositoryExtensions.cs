using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;

namespace Hypermedia.Sample.Data
{
    /// <summary>
    /// Provides extension methods for <see cref="IRepository{TEntity}"/>.
    /// </summary>
    /// <seealso cref="IRepository{TEntity}" />
    public static class RepositoryExtensions
    {
        /// <summary>
        /// Gets all entities.
        /// </summary>
        /// <typeparam name="TEntity">
        /// The generic type of entity.
        /// </typeparam>
        /// <param name="repository">
        /// Repository to get entities from.
        /// </param>
        /// <param name="skip">
        /// The offset of entity to get. The default is 0.
        /// </param>
        /// <param name="take">
        /// The maximum count of entities to get. The default is 100.
        /// </param>
        /// <param name="cancellationToken">
        /// The operation can be cancelled.
        /// </param>
        /// <returns>
        /// The task object representing the result.
        /// </returns>
        /// <exception cref="ArgumentNullException">
        /// The <c>repository</c> is <c>null</c>.
        /// </exception>
        /// <seealso cref="IRepository{TEntity}"/>
        /// <seealso cref="RepositoryExtensions"/>
        public static Task<IReadOnlyList<TEntity>> GetAllAsync<TEntity>(
            this IRepository<TEntity> repository,
            int skip = 0,
            int take = 100,
            CancellationToken cancellationToken = default)
            where TEntity : Entity
            => (repository ?? throw new ArgumentNullException(nameof(repository)))
                .GetAllAsync(entity => true, skip, take, cancellationToken);

        /// <summary>
        /// Gets an entity with the given identifier.
        /// </summary>
        /// <typeparam name="TEntity">
        /// The generic type of entity.
        /// </typeparam>
        /// <param name="repository">
        /// Repository to get entity from.
        /// </param>
        /// <param name="id">
        /// The identifier of the entity to get.
        /// </param>
        /// <param name="cancellationToken">
        /// The operation can be cancelled.
        /// </param>
        /// <returns>
        /// The task object representing the result.
        /// </returns>
        /// <exception cref="ArgumentNullException">
        /// The <c>repository</c> is <c>null</c>.
        /// </exception>
        /// <seealso cref="IRepository{TEntity}"/>
        /// <seealso cref="RepositoryExtensions"/>
        public static async Task<TEntity> GetByIdAsync<TEntity>(
            this IRepository<TEntity> repository,
            int id,
            CancellationToken cancellationToken = default)
            where TEntity : Entity
            => (await (repository ?? throw new ArgumentNullException(nameof(repository)))
                .GetByIdAsync(new[] { id }, cancellationToken))
                .FirstOrDefault();
    }
}
