using Abp.Application.Editions;
using Abp.Domain.Repositories;

namespace Peltafen.Compliance.Editions
{
    public partial class EditionManager
    {
        private readonly EditionStore _editionStore;

        public EditionManager(IRepository<Edition> editionRepository, EditionStore editionStore)
            : base(editionRepository)
        {
            _editionStore = editionStore;
        }
    }
}
