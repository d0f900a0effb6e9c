/*
 * Extends the framework's edition manager with a default edition name and a method that returns
 * all editions straight from the edition store.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using Abp.Application.Editions;
using Abp.Domain.Uow;

namespace Peltafen.Compliance.Editions
{
    public partial class EditionManager : AbpEditionManager
    {
        public const string DefaultEditionName = "Standard";

        public async Task<List<Edition>> GetAllAsync()
        {
            return await _editionStore.GetUnpopulatedEditionsAsync();
        }
    }
}
