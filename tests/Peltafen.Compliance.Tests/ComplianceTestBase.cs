using Abp.TestBase;

namespace Peltafen.Compliance.Tests
{
    public abstract class ComplianceTestBase : AbpIntegratedTestBase<ComplianceTestModule>
    {
    }
}
