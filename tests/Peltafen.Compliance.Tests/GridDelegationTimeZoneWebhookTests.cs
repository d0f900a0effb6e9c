/*
 * Exercises grid layout ownership and sharing, time-bounded user delegations, the temp file cache,
 * time zone defaults, and delivery of a test webhook. The helpers at the top insert two users and
 * a grid, each in its own unit of work. Stored reads rows back in a fresh unit of work, so the
 * assertions check persisted state rather than the objects the managers returned. The webhook test
 * pairs a local HttpListener with a direct call into the job manager's queued work, so the whole
 * delivery happens inside the test.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Reflection;
using System.Threading.Tasks;
using Abp;
using Abp.Authorization;
using Abp.BackgroundJobs;
using Abp.Configuration;
using Abp.Domain.Repositories;
using Abp.UI;
using Abp.Webhooks;
using Peltafen.Compliance.Authorization.Delegation;
using Peltafen.Compliance.Authorization.Users;
using Peltafen.Compliance.Grids;
using Peltafen.Compliance.MultiTenancy;
using Peltafen.Compliance.Storage;
using Peltafen.Compliance.Timing;
using Peltafen.Compliance.WebHooks;
using Xunit;

namespace Peltafen.Compliance.Tests
{
    public class GridDelegationTimeZoneWebhookTests : ComplianceTestBase
    {
        /// <summary>
        /// Of the three column entries, the first two carry a sort or a pin and the third has an
        /// empty sort and a null pin. The read assertions expect GetColumns to return only name and
        /// code, so a column with neither is left out.
        /// </summary>
        private const string Columns = "[{\"colId\":\"name\",\"sort\":\"asc\"},{\"colId\":\"code\",\"pinned\":\"left\"},{\"colId\":\"note\",\"sort\":\"\",\"pinned\":null}]";

        private async Task<(UserIdentifier Owner, UserIdentifier Other)> CreateUsersAsync()
        {
            var users = new[] { "ana", "bob" }.Select(n => new User { UserName = n, Name = n, Surname = "Test", EmailAddress = n + "@host.test" }).ToList();
            await WithUnitOfWorkAsync(async () =>
            {
                foreach (var user in users)
                {
                    await Resolve<IRepository<User, long>>().InsertAsync(user);
                }
            });
            // The identifiers are taken after the unit of work has completed and the inserts have
            // been saved.
            return (users[0].ToUserIdentifier(), users[1].ToUserIdentifier());
        }

        /// <summary>
        /// Runs action inside a unit of work and hands its result out through the captured local,
        /// because WithUnitOfWorkAsync returns no value. If action throws, the exception propagates
        /// and default(T) is never returned.
        /// </summary>
        private async Task<T> InUnitOfWorkAsync<T>(Func<Task<T>> action)
        {
            var result = default(T);
            await WithUnitOfWorkAsync(async () => result = await action());
            return result;
        }

        /// <summary>
        /// Requests a shared grid with CreatedById 999. The first test expects the manager to
        /// override both, storing Shared as false and the owner's id as creator.
        /// </summary>
        private Task<GridConfig> CreateGridAsync(UserIdentifier owner) => InUnitOfWorkAsync(() =>
            Resolve<IGridConfigManager>().Create(owner, new GridConfig { GridConfigName = "Audit", GridID = "alerts", GridData = Columns, Shared = true, CreatedById = 999 }));

        /// <summary>
        /// FirstOrDefault yields null once the row is deleted, which the delete assertions rely on.
        /// </summary>
        private GridConfig Stored(long id)
        {
            GridConfig grid = null;
            WithUnitOfWork(() => grid = Resolve<IRepository<GridConfig, long>>().FirstOrDefault(id));
            return grid;
        }

        [Fact]
        public async Task Grid_layouts_are_created_read_copied_updated_shared_and_deleted_by_their_owner()
        {
            var (owner, _) = await CreateUsersAsync();
            var manager = Resolve<IGridConfigManager>();

            var grid = await CreateGridAsync(owner);
            Assert.False(Stored(grid.Id).Shared);
            Assert.Equal(owner.UserId, Stored(grid.Id).CreatedById);

            // Read and GetColumns are synchronous, so they run under the non-async unit-of-work
            // helper.
            WithUnitOfWork(() =>
            {
                Assert.Equal("Audit", manager.Read(owner, grid.Id).GridConfigName);
                Assert.Equal(new[] { "name", "code" }, manager.GetColumns(owner, grid.Id).Select(c => c.colId));
            });

            await WithUnitOfWorkAsync(() => manager.Share(owner, grid.Id, true));
            Assert.True(Stored(grid.Id).Shared);

            // Duplicate must produce a new row named with " (copy)", unshared, and carrying the
            // same column JSON.
            var copy = await InUnitOfWorkAsync(() => manager.Duplicate(owner, grid.Id));
            Assert.NotEqual(grid.Id, copy.Id);
            Assert.Equal("Audit (copy)", Stored(copy.Id).GridConfigName);
            Assert.False(Stored(copy.Id).Shared);
            Assert.Equal(Columns, Stored(copy.Id).GridData);

            // The update asks for Shared true and a new GridID. The expected row keeps GridID
            // "alerts" and ends up unshared even though it was shared just before, while the name,
            // data and group state change.
            await WithUnitOfWorkAsync(() => manager.Update(owner, new GridConfigUpdate { Id = grid.Id, GridConfigName = "Audit 2", GridData = "[]", GridGroupState = "g", Shared = true, GridID = "other" }));
            var updated = Stored(grid.Id);
            Assert.Equal(("Audit 2", "[]", "g", false, "alerts"), (updated.GridConfigName, updated.GridData, updated.GridGroupState, updated.Shared, updated.GridID));

            await WithUnitOfWorkAsync(() => manager.Delete(owner, grid.Id));
            Assert.Null(Stored(grid.Id));
            Assert.NotNull(Stored(copy.Id));
        }

        [Fact]
        public async Task Grid_layout_of_another_user_cannot_be_read_changed_shared_or_deleted()
        {
            var (owner, other) = await CreateUsersAsync();
            var manager = Resolve<IGridConfigManager>();
            var grid = await CreateGridAsync(owner);

            // A non-owner is refused with AbpAuthorizationException even though the grid was
            // requested as shared, because creation stores it unshared.
            WithUnitOfWork(() =>
            {
                Assert.Throws<AbpAuthorizationException>(() => manager.Read(other, grid.Id));
                Assert.Throws<AbpAuthorizationException>(() => manager.GetColumns(other, grid.Id));
            });
            await Assert.ThrowsAsync<AbpAuthorizationException>(() => WithUnitOfWorkAsync(() => manager.Duplicate(other, grid.Id)));
            await Assert.ThrowsAsync<AbpAuthorizationException>(() => WithUnitOfWorkAsync(() =>
                manager.Update(other, new GridConfigUpdate { Id = grid.Id, GridConfigName = "Hijacked", GridData = "[]" })));
            await Assert.ThrowsAsync<AbpAuthorizationException>(() => WithUnitOfWorkAsync(() => manager.Share(other, grid.Id, true)));

            // Delete by a non-owner is expected not to throw, so the check is that the row is
            // unchanged.
            await WithUnitOfWorkAsync(() => manager.Delete(other, grid.Id));
            var stored = Stored(grid.Id);
            Assert.Equal(("Audit", false), (stored.GridConfigName, stored.Shared));
        }

        [Fact]
        public async Task Delegations_are_active_only_within_their_period_and_removed_only_by_their_source()
        {
            var (source, target) = await CreateUsersAsync();
            // The windows are built from local DateTime.Now. Current runs from yesterday to
            // tomorrow, while expired ended two days ago and points the opposite way, so each
            // direction covers one case.
            var now = DateTime.Now;
            var delegations = Resolve<IRepository<UserDelegation, long>>();
            var current = new UserDelegation { SourceUserId = source.UserId, TargetUserId = target.UserId, StartTime = now.AddDays(-1), EndTime = now.AddDays(1) };
            var expired = new UserDelegation { SourceUserId = target.UserId, TargetUserId = source.UserId, StartTime = now.AddDays(-3), EndTime = now.AddDays(-2) };
            await WithUnitOfWorkAsync(async () =>
            {
                await delegations.InsertAsync(current);
                await delegations.InsertAsync(expired);
            });

            var manager = Resolve<UserDelegationManager>();
            await WithUnitOfWorkAsync(async () =>
            {
                Assert.True(await manager.HasActiveDelegationAsync(source.UserId, target.UserId));
                Assert.True(manager.HasActiveDelegation(source.UserId, target.UserId));
                Assert.Equal(current.Id, manager.GetAllUserDelegations(source.UserId, target.UserId).Single().Id);
                // The reverse pair has only the expired delegation, so it is inactive, yet
                // GetAsync still returns it.
                Assert.False(await manager.HasActiveDelegationAsync(target.UserId, source.UserId));
                Assert.False(manager.HasActiveDelegation(target.UserId, source.UserId));
                Assert.Equal(expired.EndTime, (await manager.GetAsync(expired.Id)).EndTime);
            });

            // Removal by the target is refused with "Unauthorized", and an id with no delegation
            // also throws. The read that follows confirms that neither attempt removed anything.
            var error = await Assert.ThrowsAsync<UserFriendlyException>(() => WithUnitOfWorkAsync(() => manager.RemoveDelegationAsync(current.Id, target)));
            Assert.Equal("Unauthorized", error.Message);
            await Assert.ThrowsAsync<UserFriendlyException>(() => WithUnitOfWorkAsync(() => manager.RemoveDelegationAsync(current.Id + 100, source)));
            await WithUnitOfWorkAsync(async () => Assert.NotNull(await manager.GetAsync(current.Id)));

            await WithUnitOfWorkAsync(() => manager.RemoveDelegationAsync(current.Id, source));
            await WithUnitOfWorkAsync(async () =>
            {
                Assert.Null(await manager.GetAsync(current.Id));
                Assert.False(await manager.HasActiveDelegationAsync(source.UserId, target.UserId));
            });
        }

        [Fact]
        public void Temp_files_are_kept_under_their_token()
        {
            // A freshly resolved manager later returns the same data, so entries outlive the
            // instance that stored them.
            var cache = Resolve<ITempFileCacheManager>();
            var token = Guid.NewGuid().ToString("N");
            cache.SetFile(token, new byte[] { 1, 2, 3 });
            var infoToken = Guid.NewGuid().ToString("N");
            // Bytes and TempFileInfo go under separate tokens. Reading a bytes token as file info
            // returns null.
            cache.SetFile(infoToken, new TempFileInfo { FileName = "a.csv", FileType = "text/csv", File = new byte[] { 9 } });

            Assert.Equal(new byte[] { 1, 2, 3 }, Resolve<ITempFileCacheManager>().GetFile(token));
            var info = Resolve<ITempFileCacheManager>().GetFileInfo(infoToken);
            Assert.Equal(("a.csv", "text/csv", 9), (info.FileName, info.FileType, (int)info.File.Single()));
            Assert.Null(cache.GetFile(Guid.NewGuid().ToString("N")));
            Assert.Null(cache.GetFileInfo(token));
        }

        [Fact]
        public async Task Time_zones_default_by_scope_and_list_sorted_by_display_name()
        {
            var service = Resolve<ITimeZoneService>();
            // The application scope defaults to the machine's local zone, and the tenant and user
            // scopes (here with id 1) default to UTC.
            Assert.Equal(TimeZoneInfo.Local.Id, await service.GetDefaultTimezoneAsync(SettingScopes.Application, null));
            Assert.Equal(TimeZoneInfo.Utc.Id, await service.GetDefaultTimezoneAsync(SettingScopes.Tenant, 1));
            Assert.Equal(TimeZoneInfo.Utc.Id, await service.GetDefaultTimezoneAsync(SettingScopes.User, 1));

            var zones = service.GetWindowsTimezones();
            Assert.NotEmpty(zones);
            // The list must already be ordered by Name under the default string comparer. Each
            // entry's Value must be an id whose zone DisplayName equals that entry's Name.
            Assert.Equal(zones.Select(z => z.Name).OrderBy(n => n), zones.Select(z => z.Name));
            var first = service.FindTimeZoneById(zones[0].Value);
            Assert.Equal(zones[0].Name, first.DisplayName);
            Assert.ThrowsAny<TimeZoneNotFoundException>(() => service.FindTimeZoneById("No/Such_Zone"));
        }

        [Fact]
        public async Task Test_webhook_is_posted_to_a_tenant_subscriber_by_the_job_manager()
        {
            var port = FreePort();
            var url = $"http://127.0.0.1:{port}/hook/";
            var received = new ConcurrentQueue<(string Method, string Body)>();
            using var listener = new HttpListener();
            listener.Prefixes.Add(url);
            listener.Start();
            // The loop records the method and body of each request and answers 200.
            // GetContextAsync throws once Stop is called, and the filter swallows exceptions only
            // then, so the loop ends quietly.
            _ = Task.Run(async () =>
            {
                while (listener.IsListening)
                {
                    try
                    {
                        var context = await listener.GetContextAsync();
                        using (var reader = new StreamReader(context.Request.InputStream))
                        {
                            received.Enqueue((context.Request.HttpMethod, await reader.ReadToEndAsync()));
                        }

                        context.Response.StatusCode = 200;
                        context.Response.Close();
                    }
                    catch (Exception) when (!listener.IsListening)
                    {
                    }
                }
            });

            var tenant = new Tenant("hooked", "Hooked Inc");
            await WithUnitOfWorkAsync(() => Resolve<IRepository<Tenant>>().InsertAsync(tenant));
            await Resolve<IWebhookSubscriptionManager>().AddOrUpdateSubscriptionAsync(new WebhookSubscription
            {
                TenantId = tenant.Id, WebhookUri = url, IsActive = true, Webhooks = new List<string> { AppWebhookEvents.Test }
            });

            // Publishing runs with the session and unit of work set to the new tenant. The session
            // is reset afterwards, and exactly one queued job is expected.
            AbpSession.TenantId = tenant.Id;
            await WithUnitOfWorkAsync(tenant.Id, () => Resolve<IAppWebhookPublisher>().PublishTestWebhook());
            AbpSession.TenantId = null;
            await WithUnitOfWorkAsync(async () => Assert.Equal(1, await Resolve<IRepository<BackgroundJobInfo, long>>().CountAsync()));

            var jobManager = Resolve<MyBackgroundJobManager>();
            // DoWorkAsync is non-public, so it is found by reflection and its returned Task is
            // awaited. This sends the queued webhook before the listener stops.
            await (Task)typeof(MyBackgroundJobManager).GetMethod("DoWorkAsync", BindingFlags.Instance | BindingFlags.NonPublic).Invoke(jobManager, null);
            listener.Stop();

            // Exactly one POST naming the test event must arrive. Afterwards the job queue is
            // empty, and the tenant has one attempt with status 200 linked to the stored test
            // event.
            var post = Assert.Single(received);
            Assert.Equal("POST", post.Method);
            Assert.Contains(AppWebhookEvents.Test, post.Body);
            await WithUnitOfWorkAsync(tenant.Id, async () =>
            {
                Assert.Equal(0, await Resolve<IRepository<BackgroundJobInfo, long>>().CountAsync());
                var attempt = Assert.Single(await Resolve<IRepository<WebhookSendAttempt, Guid>>().GetAllListAsync());
                Assert.Equal(HttpStatusCode.OK, attempt.ResponseStatusCode);
                Assert.Equal(AppWebhookEvents.Test, (await Resolve<IRepository<WebhookEvent, Guid>>().GetAsync(attempt.WebhookEventId)).WebhookName);
            });
        }

        /// <summary>
        /// Binding to port 0 lets the OS pick an unused loopback port, which is released before
        /// HttpListener claims it.
        /// </summary>
        private static int FreePort()
        {
            var probe = new TcpListener(IPAddress.Loopback, 0);
            probe.Start();
            var port = ((IPEndPoint)probe.LocalEndpoint).Port;
            probe.Stop();
            return port;
        }
    }
}
