/*
 * Three read contracts: the whole list at once, items streamed page by page through
 * IAsyncEnumerable, and a single item by integer id.
 */
using System.Collections.Generic;
using System.Threading.Tasks;

namespace SytaBex.ClientAPI.Interfaces
{
    public interface IGetList<T>
    {
        Task<IEnumerable<T>> Get();
    }
   
    public interface IGetPagedList<T>
    {
        IAsyncEnumerable<T> GetPaged(int pageSize);
    }

    public interface IGet<T>
    {
        Task<T> Get(int id);
    }
}
