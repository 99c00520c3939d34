/*
 * Generic contract that creates a model and asynchronously returns the resulting model.
 */
namespace SytaBex.ClientAPI.Interfaces
{
    public interface ICreate<T>
    {
        Task<T> Create(T model);
    }
}
