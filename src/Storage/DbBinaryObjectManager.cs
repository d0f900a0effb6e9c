using System;
using Abp.Dependency;
using System.Threading.Tasks;
using Abp.UI;
using Microsoft.EntityFrameworkCore;

namespace Peltafen.Compliance.Storage
{
    /// <summary>
    /// Storage for BinaryObject records looked up by Guid.
    /// </summary>
    public class DbBinaryObjectManager : IBinaryObjectManager, ITransientDependency
    {
        public Task<BinaryObject> GetOrNullAsync(Guid id)
        {
            throw new Exception("Cannot find file: " + id);
        }

        /// <summary>
        /// Completes at once without keeping the file.
        /// </summary>
        public Task SaveAsync(BinaryObject file)
        {
            return Task.CompletedTask;
        }

        /// <summary>
        /// Completes at once, whether or not the id exists.
        /// </summary>
        public Task DeleteAsync(Guid id)
        {
            return Task.CompletedTask;
        }
    }
}
