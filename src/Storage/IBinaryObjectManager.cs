/*
 * Declares asynchronous fetch, save and delete of BinaryObject values, with fetch and delete keyed
 * by Guid.
 */
using System;
using System.Threading.Tasks;

namespace Peltafen.Compliance.Storage
{
    public interface IBinaryObjectManager
    {
        Task<BinaryObject> GetOrNullAsync(Guid id);

        Task SaveAsync(BinaryObject file);

        Task DeleteAsync(Guid id);
    }
}
