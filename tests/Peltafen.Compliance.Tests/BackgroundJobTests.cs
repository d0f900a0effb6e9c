/*
 * Tests for the background job manager: three job types either record their argument or throw, and
 * each test enqueues work through IBackgroundJobManager or the store, runs one poll, then reads
 * the stored BackgroundJobInfo rows. The poll is driven directly through the manager's non-public
 * DoWorkAsync. The tests check deletion after success, delays, deletion by id, retry back-off and
 * abandonment.
 */
using System;
using System.Collections.Concurrent;
using System.Reflection;
using System.Threading.Tasks;
using Abp.BackgroundJobs;
using Abp.Dependency;
using Abp.Domain.Repositories;
using Abp.Timing;
using Xunit;

namespace Peltafen.Compliance.Tests
{
    public class RecordingJob : AsyncBackgroundJob<string>, ITransientDependency
    {
        /// <summary>
        /// Static and shared by every test and both recording job types, so each test looks for its
        /// own unique argument and never for an empty bag.
        /// </summary>
        public static readonly ConcurrentBag<string> Received = new ConcurrentBag<string>();

        public override Task ExecuteAsync(string args)
        {
            Received.Add(args);
            return Task.CompletedTask;
        }
    }

    public class RecordingSyncJob : BackgroundJob<string>, ITransientDependency
    {
        /// <summary>
        /// Writes into RecordingJob's bag so one collection covers both the sync and the async job
        /// base classes.
        /// </summary>
        public override void Execute(string args) => RecordingJob.Received.Add(args);
    }

    public class FailingJob : AsyncBackgroundJob<string>, ITransientDependency
    {
        public override Task ExecuteAsync(string args) => throw new InvalidOperationException(args);
    }

    public class BackgroundJobTests : ComplianceTestBase
    {
        public BackgroundJobTests()
        {
            LocalIocManager.Register<RecordingJob>(DependencyLifeStyle.Transient);
            LocalIocManager.Register<RecordingSyncJob>(DependencyLifeStyle.Transient);
            LocalIocManager.Register<FailingJob>(DependencyLifeStyle.Transient);
        }

        /// <summary>
        /// Runs a single poll on demand by calling the non-public DoWorkAsync through reflection;
        /// if that method is renamed, GetMethod returns null and the call throws.
        /// </summary>
        private Task PollAsync() => (Task)typeof(MyBackgroundJobManager)
            .GetMethod("DoWorkAsync", BindingFlags.Instance | BindingFlags.NonPublic)
            .Invoke(Resolve<MyBackgroundJobManager>(), null);

        /// <summary>
        /// Job ids come back from the manager as strings of the store's long key; a deleted job
        /// reads as null here, which the tests assert on.
        /// </summary>
        private Task<BackgroundJobInfo> GetJobAsync(string id) => Resolve<IBackgroundJobStore>().GetAsync(long.Parse(id));

        [Fact]
        public async Task Enqueued_job_runs_on_poll_and_is_deleted()
        {
            var manager = Resolve<IBackgroundJobManager>();
            // The interface and the concrete manager resolve to the same instance, so PollAsync
            // works on the jobs this test enqueues.
            Assert.Same(Resolve<MyBackgroundJobManager>(), manager);

            var argument = Guid.NewGuid().ToString();
            var id = await manager.EnqueueAsync<RecordingJob, string>(argument, BackgroundJobPriority.High);
            Assert.Equal(BackgroundJobPriority.High, (await GetJobAsync(id)).Priority);
            // Arguments are stored as JSON text, so a string argument is kept wrapped in quotes.
            Assert.Equal("\"" + argument + "\"", (await GetJobAsync(id)).JobArgs);
            var syncId = await manager.EnqueueAsync<RecordingSyncJob, string>(argument + "-sync");

            await PollAsync();

            Assert.Contains(argument, RecordingJob.Received);
            Assert.Contains(argument + "-sync", RecordingJob.Received);
            Assert.Null(await GetJobAsync(id));
            Assert.Null(await GetJobAsync(syncId));
        }

        [Fact]
        public async Task Delay_and_delete()
        {
            var manager = Resolve<IBackgroundJobManager>();
            var delayed = manager.Enqueue<RecordingJob, string>("later", delay: TimeSpan.FromHours(1));
            // A one-hour delay puts the next try beyond now plus 59 minutes; the one-minute margin
            // absorbs the time the test itself takes.
            Assert.True((await GetJobAsync(delayed)).NextTryTime > Clock.Now.AddMinutes(59));

            await PollAsync();
            Assert.NotNull(await GetJobAsync(delayed));

            // A non-numeric id gives false instead of throwing, and deleting an already deleted id
            // also gives false.
            Assert.False(await manager.DeleteAsync("not-a-number"));
            Assert.True(manager.Delete(delayed));
            Assert.Null(await GetJobAsync(delayed));
            Assert.False(await manager.DeleteAsync(delayed));
        }

        [Fact]
        public async Task Failing_job_stays_and_backs_off_by_powers_of_ten()
        {
            var id = await Resolve<IBackgroundJobManager>().EnqueueAsync<FailingJob, string>("boom");

            await PollAsync();
            var job = await GetJobAsync(id);
            Assert.Equal(1, job.TryCount);
            Assert.False(job.IsAbandoned);
            Assert.NotNull(job.LastTryTime);
            // The first failure schedules the next try 10 seconds after the last one, and the
            // second failure 100 seconds after it; a 0.1 second tolerance is allowed either way.
            Assert.InRange((job.NextTryTime - job.LastTryTime.Value).TotalSeconds, 9.9, 10.1);

            // Moves the next try into the past so that the following poll picks the job up again.
            job.NextTryTime = Clock.Now.AddSeconds(-1);
            await Resolve<IBackgroundJobStore>().UpdateAsync(job);
            await PollAsync();
            job = await GetJobAsync(id);
            Assert.Equal(2, job.TryCount);
            Assert.InRange((job.NextTryTime - job.LastTryTime.Value).TotalSeconds, 99.9, 100.1);
        }

        [Fact]
        public async Task Unresolvable_job_type_is_abandoned_and_a_poll_takes_at_most_100()
        {
            var store = Resolve<IBackgroundJobStore>();
            // The type names an assembly that cannot be loaded, so the job cannot be resolved.
            var lost = new BackgroundJobInfo { JobType = "Peltafen.Compliance.Tests.GoneJob, Gone", JobArgs = "\"x\"" };
            await store.InsertAsync(lost);
            var manager = Resolve<IBackgroundJobManager>();
            for (var i = 0; i < 100; i++)
            {
                await manager.EnqueueAsync<RecordingJob, string>("batch", BackgroundJobPriority.Low);
            }

            await PollAsync();

            Assert.True((await store.GetAsync(lost.Id)).IsAbandoned);
            // 101 rows exist and a poll takes at most 100. The lost job is among them and stays as
            // abandoned, so 99 batch jobs run and are deleted. That leaves the lost job plus one
            // waiting batch job, a count of 2.
            await WithUnitOfWorkAsync(async () => Assert.Equal(2, await Resolve<IRepository<BackgroundJobInfo, long>>().CountAsync()));
        }
    }
}
