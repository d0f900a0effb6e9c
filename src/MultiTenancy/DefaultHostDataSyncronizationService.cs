/*
 * Copies host defaults into a newly created tenant. Each document type, level and user position
 * the host marks UseAsDefaultInNewTenants becomes a new row that carries the new tenant's id and
 * some of the source row's fields. The three copies run in order inside the caller's current unit
 * of work, with its tenant switched to the host, and all of them are saved together at the end.
 */
using System.Threading.Tasks;
using Abp.Dependency;
using Abp.Domain.Repositories;
using Abp.Domain.Uow;
using Peltafen.Compliance.Documents;
using Peltafen.Compliance.OrganizationUnitEx;

namespace Peltafen.Compliance.MultiTenancy
{
    /// <summary>
    /// Copies the host's document types, levels and user positions marked UseAsDefaultInNewTenants into
    /// the new tenant.
    /// </summary>
    public class DefaultHostDataSyncronizationService : IHostDataSyncronizationService, ITransientDependency
    {
        private readonly IUnitOfWorkManager _unitOfWorkManager;
        private readonly IRepository<DocumentType, long> _documentTypeRepository;
        private readonly IRepository<Level, long> _levelRepository;
        private readonly IRepository<UserPosition, long> _userPositionRepository;

        public DefaultHostDataSyncronizationService(
            IUnitOfWorkManager unitOfWorkManager,
            IRepository<DocumentType, long> documentTypeRepository,
            IRepository<Level, long> levelRepository,
            IRepository<UserPosition, long> userPositionRepository)
        {
            _unitOfWorkManager = unitOfWorkManager;
            _documentTypeRepository = documentTypeRepository;
            _levelRepository = levelRepository;
            _userPositionRepository = userPositionRepository;
        }

        public int Priority => 0;

        public async Task OnNewTenantCreatedAsync(Tenant tenant)
        {
            // Current must be an active unit of work, or this throws. A null tenant id makes the
            // queries read the host's rows, and each insert carries TenantId = tenant.Id
            // explicitly.
            using (_unitOfWorkManager.Current.SetTenantId(null))
            {
                // Id and UseAsDefaultInNewTenants are not copied, so the tenant's copy keeps their
                // defaults. Only name, description, IsValidationDouble and Module come from the
                // host row.
                foreach (var documentType in await _documentTypeRepository.GetAllListAsync(x => x.UseAsDefaultInNewTenants == true))
                {
                    await _documentTypeRepository.InsertAsync(new DocumentType
                    {
                        TenantId = tenant.Id,
                        Name = documentType.Name,
                        Description = documentType.Description,
                        IsValidationDouble = documentType.IsValidationDouble,
                        Module = documentType.Module
                    });
                }

                foreach (var level in await _levelRepository.GetAllListAsync(x => x.UseAsDefaultInNewTenants == true))
                {
                    // Levels copy name, description and Erasable along with the new tenant id.
                    await _levelRepository.InsertAsync(new Level
                    {
                        TenantId = tenant.Id,
                        Name = level.Name,
                        Description = level.Description,
                        Erasable = level.Erasable
                    });
                }

                foreach (var userPosition in await _userPositionRepository.GetAllListAsync(x => x.UseAsDefaultInNewTenants == true))
                {
                    // Only Name is copied, so every other field of the new position keeps its
                    // default.
                    await _userPositionRepository.InsertAsync(new UserPosition { TenantId = tenant.Id, Name = userPosition.Name });
                }

                // Saves the inserts of all three loops in one call, before the using block gives
                // the unit of work back its previous tenant.
                await _unitOfWorkManager.Current.SaveChangesAsync();
            }
        }
    }
}
