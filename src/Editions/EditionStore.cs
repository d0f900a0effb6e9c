using System.Collections.Generic;
using System.Threading.Tasks;
using Abp.Application.Editions;
using Abp.Dependency;
using Abp.Domain.Repositories;

namespace Peltafen.Compliance.Editions
{
    /// <summary>
    /// Reads the stored editions as they are, without their features.
    /// </summary>
    public class EditionStore : ITransientDependency
    {
        private readonly IRepository<Edition> _editionRepository;

        public EditionStore(IRepository<Edition> editionRepository)
        {
            _editionRepository = editionRepository;
        }

        public Task<List<Edition>> GetUnpopulatedEditionsAsync()
        {
            return _editionRepository.GetAllListAsync();
        }
    }
}
