using System;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;

namespace Hypermedia.Sample.Data
{
    /// <summary>
    /// Read access to stored entities of one type.
    /// </summary>
    public interface IRepository<TEntity> where TEntity : Entity
    {
        Task<IReadOnlyList<TEntity>> GetAllAsync(
            Predicate<TEntity> predicate,
            int skip = 0,
            int take = 100,
            CancellationToken cancellationToken = default);

        Task<IReadOnlyList<TEntity>> GetByIdAsync(
            IReadOnlyList<int> ids,
            CancellationToken cancellationToken = default);
    }

    /// <summary>
    /// Comments, also found by the posts they belong to.
    /// </summary>
    public interface ICommentRepository : IRepository<Comment>
    {
        Task<IReadOnlyList<Comment>> GetByPostIdAsync(
            IReadOnlyList<int> postIds,
            CancellationToken cancellationToken = default);
    }

    /// <summary>
    /// Users.
    /// </summary>
    public interface IUserRepository : IRepository<User>
    {
    }
}
