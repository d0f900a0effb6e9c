using System.Collections.Generic;
using System.Threading.Tasks;
using Abp;
using Abp.Domain.Services;

namespace Peltafen.Compliance.Grids
{
    public interface IGridConfigManager : IDomainService
    {
        Task Share(UserIdentifier user, long entID, bool share);

        Task<GridConfig> Create(UserIdentifier user, GridConfig entity);

        GridConfig Read(UserIdentifier user, long id);

        List<GridConfigColumnDto> GetColumns(UserIdentifier user, long id);

        Task<GridConfig> Duplicate(UserIdentifier user, long id);

        Task<GridConfig> Update(UserIdentifier user, GridConfigUpdate entity);

        Task Delete(UserIdentifier user, long entID);
    }
}
