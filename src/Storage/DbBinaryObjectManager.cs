/*
 * Saves, reads and deletes BinaryObject rows through an ABP repository. SaveAsync acts as an
 * upsert: it assigns an id when needed, looks the id up, then either inserts the object or updates
 * the stored row with its values.
 */
using System;
using Abp.Dependency;
using System.Threading.Tasks;
using Abp.Domain.Repositories;
using Abp.UI;
using Microsoft.EntityFrameworkCore;

namespace Peltafen.Compliance.Storage
{
    public class DbBinaryObjectManager : IBinaryObjectManager, ITransientDependency
    {
        private readonly IRepository<BinaryObject, Guid> _binaryObjectRepository;

        public DbBinaryObjectManager(IRepository<BinaryObject, Guid> binaryObjectRepository)
        {
            _binaryObjectRepository = binaryObjectRepository;
        }

        public Task<BinaryObject> GetOrNullAsync(Guid id)
        {
            // Resolves to null when no row has the id, so callers must check the result.
            return _binaryObjectRepository.FirstOrDefaultAsync(id);
        }

        /// <summary>
        /// Inserts a new file (giving it an id when it has none) or updates the stored one with the
        /// same id.
        /// </summary>
        public async Task SaveAsync(BinaryObject file)
        {
            // An empty Guid counts as no id yet, so a new object gets a fresh id before the
            // lookup; a non-empty id from the caller is kept and may match an existing row.
            if (file.Id == Guid.Empty)
            {
                file.Id = Guid.NewGuid();
            }

            var stored = await _binaryObjectRepository.FirstOrDefaultAsync(file.Id);
            if (stored is null)
            {
                await _binaryObjectRepository.InsertAsync(file);
                return;
            }

            // When the caller passes another instance than the loaded one, its four data fields
            // are copied onto the loaded entity, so the context never tracks two instances with
            // the same key.
            if (!ReferenceEquals(stored, file))
            {
                stored.TenantId = file.TenantId;
                stored.Description = file.Description;
                stored.Bytes = file.Bytes;
                stored.ExpireDate = file.ExpireDate;
            }

            await _binaryObjectRepository.UpdateAsync(stored);
        }

        /// <summary>
        /// Completes without error when the id does not exist.
        /// </summary>
        public async Task DeleteAsync(Guid id)
        {
            // Looking the row up first turns a missing id into a no-op.
            var stored = await _binaryObjectRepository.FirstOrDefaultAsync(id);
            if (stored is not null)
            {
                await _binaryObjectRepository.DeleteAsync(stored);
            }
        }
    }
}
