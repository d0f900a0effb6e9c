/*
 * Protected parameterless constructor, plus one passing tenancy name and name to the base.
 */
namespace Peltafen.Compliance.MultiTenancy
{
    public partial class Tenant
    {
        protected Tenant()
        {
        }

        public Tenant(string tenancyName, string name)
            : base(tenancyName, name)
        {
        }
    }
}
