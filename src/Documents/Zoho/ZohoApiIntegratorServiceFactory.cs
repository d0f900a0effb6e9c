/*
 * Resolves the Zoho integrator from ABP's static IocManager and returns a disposable wrapper. The
 * caller should dispose it, for example in a using block, to release what was resolved.
 */
using Abp.Configuration;
using Abp.Dependency;
using Abp.Domain.Entities;
using Abp.Domain.Repositories;
using Abp.UI;
using RestSharp;
using System.Net.Http.Headers;
using System.Security.Authentication;
using Peltafen.Compliance.Storage;

namespace Peltafen.Compliance.Documents.Zoho
{
    public class ZohoApiIntegratorServiceFactory :  ISingletonDependency
    {
        public IDisposableDependencyObjectWrapper<IZohoApiIntegratorService> Get()
        {          
            return IocManager.Instance.ResolveAsDisposable<IZohoApiIntegratorService>();
        }
    }
}
