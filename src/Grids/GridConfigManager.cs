/*
 * Owner-only operations on saved grid configurations. Share, Read and Update load the row and
 * throw AbpAuthorizationException unless the caller created it. GetColumns and Duplicate go
 * through Read, so they get that check too. Create, Duplicate and Update always leave Shared
 * false, so only Share can set it true. Delete filters by owner instead of throwing.
 */
using System.Collections.Generic;
using System.Linq;
using System.Text.Json;
using System.Threading.Tasks;
using Abp;
using Abp.Domain.Repositories;
using Abp.UI;
using Abp.Dependency;
using Abp.Zero.Ldap;
using Microsoft.AspNetCore.Identity;
using Abp.Authorization;

namespace Peltafen.Compliance.Grids
{
    public class GridConfigManager : ComplianceDomainServiceBase, IGridConfigManager
    {
        private readonly IRepository<GridConfig, long> _gridConfigRepo;

        public GridConfigManager(
            IRepository<GridConfig, long> gridConfigRepository
        )
        {
            this._gridConfigRepo = gridConfigRepository;
        }

        public async Task Share(UserIdentifier user, long entID, bool share)
        {
            var ent = await this._gridConfigRepo.GetAsync(entID);
            // GetAsync throws when no row has this id, before ownership is checked.
            if (ent.CreatedById != user.UserId)
            {
                throw new AbpAuthorizationException();
            }
            ent.Shared = share;
        }

        public async Task<GridConfig> Create(
            UserIdentifier user,
            GridConfig entity
        )
        {
            entity.Shared = false;
            entity.CreatedById = user.UserId;
            await this._gridConfigRepo.InsertAsync(entity);
            return entity;
        }

        public GridConfig Read(UserIdentifier user, long id)
        {
            var ent = this._gridConfigRepo.Get(id);
            if (ent.CreatedById != user.UserId)
            {
                throw new AbpAuthorizationException();
            }
            return ent;
        }

        public List<GridConfigColumnDto> GetColumns(UserIdentifier user, long id)
        {
            var ent = this.Read(user, id);
            // GridData must hold a JSON array of columns. System.Text.Json matches property names
            // case-sensitively by default, so keys such as colId must match exactly.
            var cols = JsonSerializer.Deserialize<List<GridConfigColumnDto>>(ent.GridData);
            // Keeps a column only if it is sorted or pinned. A column with sort 'asc' and pinned
            // empty is kept; one where both are empty or null is dropped.
            return cols.Where(t => !(string.IsNullOrEmpty(t.sort) && string.IsNullOrEmpty(t.pinned))).ToList();
        }

        public async Task<GridConfig> Duplicate(UserIdentifier user, long id)
        {
            var ent = this.Read(user, id);
            // The copy belongs to the caller and starts unshared; a name 'Audit' becomes 'Audit
            // (copy)'.
            var newEnt = new GridConfig
            {
                GridConfigName = ent.GridConfigName + " (copy)",
                GridData = ent.GridData,
                GridGroupState = ent.GridGroupState,
                GridID = ent.GridID,
                Shared = false,
                CreatedById = user.UserId,
            };
            return await this._gridConfigRepo.InsertAsync(newEnt);
        }

        public async Task<GridConfig> Update(UserIdentifier user, GridConfigUpdate entity)
        {
            var ent = await this._gridConfigRepo.GetAsync(entity.Id);
            if (ent.CreatedById != user.UserId)
            {
                throw new AbpAuthorizationException();
            }
            ent.GridConfigName = entity.GridConfigName;
            ent.GridData = entity.GridData;
            ent.GridGroupState = entity.GridGroupState;
            // GridID and Shared from the input are not copied, and any edit makes the
            // configuration unshared again.
            ent.Shared = false;
            return ent;
        }

        public async Task Delete(UserIdentifier user, long entID)
        {
            // A missing id or another user's configuration gives an empty list, so nothing is
            // deleted and no error is raised.
            var configList = await this._gridConfigRepo
               .GetAllListAsync(t => t.Id == entID && t.CreatedById == user.UserId);
            foreach (var config in configList)
            {
                await this._gridConfigRepo.DeleteAsync(config.Id);
            }
        }
    }
}
