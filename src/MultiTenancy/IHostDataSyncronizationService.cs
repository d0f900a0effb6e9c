using System.Threading.Tasks;

namespace Peltafen.Compliance.MultiTenancy
{
    /// <summary>
    /// Hands data of the host to a tenant that has just been created; higher Priority runs first.
    /// </summary>
    public interface IHostDataSyncronizationService
    {
        int Priority { get; }

        Task OnNewTenantCreatedAsync(Tenant tenant);
    }
}
