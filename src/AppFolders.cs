/*
 * Holds two settable folder paths in one instance shared across the container.
 */
using Abp.Dependency;

namespace Peltafen.Compliance
{
    public class AppFolders : IAppFolders, ISingletonDependency
    {
        public string SampleProfileImagesFolder { get; set; }
        
        public string WebLogsFolder { get; set; }
    }
}
