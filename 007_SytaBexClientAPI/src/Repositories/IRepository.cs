/*
 * Generic asynchronous repository contract for reference-type entities: filtered and ordered
 * listing, lookup by an untyped key, insert, update, and deletion by key or by entity.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Linq.Expressions;
using System.Threading.Tasks;

namespace SytaBex.ClientAPI.Repositories
{
    public interface IRepository<TEntity> where TEntity : class
    {
        /// <summary>
        /// filter is an expression tree rather than a delegate; orderBy receives the query and
        /// returns it ordered.
        /// </summary>
        Task<IEnumerable<TEntity>> Get(
            Expression<Func<TEntity, bool>> filter = null,
            Func<IQueryable<TEntity>, IOrderedQueryable<TEntity>> orderBy = null,
            string includeProperties = "");

        Task<TEntity> GetByID(object id);

        Task Insert(TEntity entity);

        Task Delete(object id);

        Task Update(TEntity entityToUpdate);

        Task Delete(TEntity entityToDelete);
    }
}
