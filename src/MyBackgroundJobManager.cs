/*
 * Stores background jobs in a job store and runs them from a timer-driven polling worker. Enqueue
 * saves a row holding the job's assembly-qualified type name and its arguments as JSON, with an
 * optional delay before the first try. Each poll fetches up to 100 waiting jobs and runs them one
 * after another. A job that finishes is deleted, one that throws is retried after a delay that
 * grows tenfold per try, and one whose type cannot be resolved is marked abandoned. The poll
 * period is static, so all instances share it.
 */
using System;
using System.Threading.Tasks;
using Abp.BackgroundJobs;
using Abp.Dependency;
using Abp.Domain.Uow;
using Abp.Events.Bus;
using Abp.Json;
using Abp.Threading;
using Abp.Threading.BackgroundWorkers;
using Abp.Threading.Timers;
using Abp.Timing;
using Castle.Core.Logging;
using Newtonsoft.Json;

namespace Peltafen.Compliance
{
    public class MyBackgroundJobManager : AsyncPeriodicBackgroundWorkerBase, IBackgroundJobManager, ISingletonDependency
    {
        public IEventBus EventBus { get; set; }

        /// <summary>
        /// Read only in Start, so a change after the worker has started takes effect only when it
        /// is started again.
        /// </summary>
        public static int JobPollPeriod
        {
            get { return _jobPollPeriod; }
            set { _jobPollPeriod = value; }
        }

        public override void Start()
        {
            //Planning
            Timer.Period = _jobPollPeriod;
            // The period must be set before base.Start starts the timer.
            base.Start();
        }

        /// <summary>
        /// Adds a job and returns uniq id of the added job.
        /// </summary>
        [UnitOfWork]
        public virtual async Task<string> EnqueueAsync<TJob, TArgs>(TArgs args,
            BackgroundJobPriority priority = BackgroundJobPriority.Normal,
            TimeSpan? delay = null) 
            where TJob : IBackgroundJobBase<TArgs>
        {
            // The type is stored by assembly-qualified name so that Type.GetType can load it again
            // when the job runs.
            var jobInfo = new BackgroundJobInfo
            {
                JobType = typeof(TJob).AssemblyQualifiedName,
                JobArgs = args.ToJsonString(),
                Priority = priority
            };

            if (delay.HasValue)
            {
                // A delay of 30 seconds puts the first try at now plus 30 seconds.
                jobInfo.NextTryTime = Clock.Now.Add(delay.Value);
            }

            await _store.InsertAsync(jobInfo);
            // Changes are saved before the Id is read, so the returned id belongs to the stored
            // row.
            await CurrentUnitOfWork.SaveChangesAsync();

            return jobInfo.Id.ToString();
        }

        /// <summary>
        /// Adds a job and returns uniq id of the added job.
        /// </summary>
        [UnitOfWork]
        public virtual string Enqueue<TJob, TArgs>(TArgs args,
            BackgroundJobPriority priority = BackgroundJobPriority.Normal,
            TimeSpan? delay = null) 
            where TJob : IBackgroundJobBase<TArgs>
        {
            var jobInfo = new BackgroundJobInfo
            {
                JobType = typeof(TJob).AssemblyQualifiedName,
                JobArgs = args.ToJsonString(),
                Priority = priority
            };

            if (delay.HasValue)
            {
                jobInfo.NextTryTime = Clock.Now.Add(delay.Value);
            }

            // Same steps as EnqueueAsync, but blocking on the store's async insert.
            AsyncHelper.RunSync(() => _store.InsertAsync(jobInfo));
            CurrentUnitOfWork.SaveChanges();

            return jobInfo.Id.ToString();
        }

        /// <summary>
        /// Deletes a job with id.
        /// </summary>
        public async Task<bool> DeleteAsync(string jobId)
        {
            // An id that is not a number, such as "abc", returns false without touching the store.
            if (!long.TryParse(jobId, out var id))
            {
                return false;
            }

            var jobInfo = await _store.GetAsync(id);
            if (jobInfo != null)
            {
                await _store.DeleteAsync(jobInfo);
                return true;
            }

            return false;
        }
        /// <summary>
        /// Blocks until DeleteAsync finishes.
        /// </summary>
        public bool Delete(string jobId)
        {
            return AsyncHelper.RunSync(() => DeleteAsync(jobId));
        }

        protected override async Task DoWorkAsync()
        {
            // At most 100 waiting jobs are taken per poll; the rest are picked up on later polls.
            var jobInfos = await _store.GetWaitingJobsAsync(100);
            if (jobInfos != null)
            {
                foreach (var jobInfo in jobInfos)
                {
                    // Jobs run one at a time. Each one handles its own failures, so a failing job
                    // does not stop the ones after it.
                    await TryProcessJobAsync(jobInfo);
                }
            }
        }

        private async Task TryProcessJobAsync(BackgroundJobInfo jobInfo)
        {
            try
            {
                // Count and time are set before the run, so the retry delay below sees a count
                // that includes this try.
                jobInfo.TryCount++;
                jobInfo.LastTryTime = Clock.Now;

                // If the type cannot be loaded or resolved, the outer catch marks the job
                // abandoned and it stays in the store.
                var jobType = Type.GetType(jobInfo.JobType);
                using (var jobWrapper = _iocResolver.ResolveAsDisposable(jobType))
                {
                    try
                    {
                        // Asynchronous jobs have ExecuteAsync, synchronous ones Execute.
                        var executeMethod = jobWrapper.Object.GetType().GetMethod("ExecuteAsync") ?? jobWrapper.Object.GetType().GetMethod("Execute");
                        // Args are read back as the type of the execute method's first parameter,
                        // matching the JSON written at enqueue.
                        var args = JsonConvert.DeserializeObject(jobInfo.JobArgs, executeMethod.GetParameters()[0].ParameterType);

                        // ExecuteAsync returns a Task, which is awaited so that its failure
                        // reaches the catch below; Execute returns nothing to await.
                        if (executeMethod.Invoke(jobWrapper.Object, new[] { args }) is Task task)
                        {
                            await task;
                        }

                        // Only a job that completes without throwing is removed.
                        await _store.DeleteAsync(jobInfo);
                    }
                    catch (Exception ex)
                    {
                        _logger.Warn(ex.Message, ex);
                        try
                        {
                            // The wait is 10 to the power of the try count, in seconds: try 1
                            // waits 10 s, try 2 waits 100 s, try 3 waits 1000 s. If working out or
                            // adding the wait throws, the next try is one day later.
                            jobInfo.NextTryTime = Clock.Now.AddSeconds(_nextTrySelector(jobInfo.TryCount));
                        }
                        catch (Exception ex2)
                        {
                            _logger.Warn(ex2.ToString(), ex2);
                            jobInfo.NextTryTime = Clock.Now.AddDays(1);
                        }

                        // A job that fails while running stays active and is tried again at
                        // NextTryTime.
                        jobInfo.IsAbandoned = false;

                        await TryUpdateAsync(jobInfo);
                    }
                }
            }
            catch (Exception ex)
            {
                _logger.Warn(ex.ToString(), ex);

                jobInfo.IsAbandoned = true;

                await TryUpdateAsync(jobInfo);
            }
        }

        /// <summary>
        /// Update failures are only logged, so the changes made to the job in memory may not reach
        /// the store.
        /// </summary>
        private async Task TryUpdateAsync(BackgroundJobInfo jobInfo)
        {
            try
            {
                await _store.UpdateAsync(jobInfo);
            }
            catch (Exception updateEx)
            {
                _logger.Warn(updateEx.ToString(), updateEx);
            }
        }

        private readonly IBackgroundJobStore _store;
        private readonly IIocResolver _iocResolver;
        private readonly ILogger _logger;
        /// <summary>
        /// Maps a try count to the number of seconds before the next try.
        /// </summary>
        private readonly Func<short, int> _nextTrySelector;

        /// <summary>
        /// Milliseconds, the unit Timer.Period uses.
        /// </summary>
        private static int _jobPollPeriod = 5000; //5 seconds

        public MyBackgroundJobManager(IBackgroundJobStore store,
            IIocResolver iocResolver,
            ILogger logger,
            AbpAsyncTimer timer)
            :base(timer)
        {
            _store = store;
            _iocResolver = iocResolver;
            _logger = logger;

            _nextTrySelector = (short tc) => (int)Math.Pow(10, tc);
        }
    }
}
