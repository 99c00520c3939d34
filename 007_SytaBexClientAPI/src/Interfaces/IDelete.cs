/*
 * Generic contract for deleting by integer id; T does not appear in the signature.
 */
namespace SytaBex.ClientAPI.Interfaces
{
    public interface IDelete<T>
    {
        Task Delete(int id);
    }
}
