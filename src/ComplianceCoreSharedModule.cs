/*
 * An ABP module that, on initialization, registers the classes of its own assembly with the
 * container by convention.
 */
using Abp.Modules;
using Abp.Reflection.Extensions;

namespace Peltafen.Compliance
{
    public class ComplianceCoreSharedModule : AbpModule
    {
        public override void Initialize()
        {
            IocManager.RegisterAssemblyByConvention(typeof(ComplianceCoreSharedModule).GetAssembly());
        }
    }
}
