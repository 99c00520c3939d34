/*
 * Generic contract that updates a model and asynchronously returns the updated model.
 */
namespace SytaBex.ClientAPI.Interfaces
{
    public interface IUpdate<T>
    {
        Task<T> Update(T model);
    }
}
