// Stand-in for Abp.ZeroCore's background job store (package not served): jobs kept in the
// BackgroundJobInfo table through a repository, each call in a unit of work of its own (or the caller's).
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Abp.Dependency;
using Abp.Domain.Repositories;
using Abp.Domain.Uow;
using Abp.Threading;
using Abp.Timing;

namespace Abp.BackgroundJobs
{
    public class BackgroundJobStore : IBackgroundJobStore, ITransientDependency
    {
        private readonly IRepository<BackgroundJobInfo, long> _backgroundJobRepository;
        private readonly IUnitOfWorkManager _unitOfWorkManager;

        public BackgroundJobStore(IRepository<BackgroundJobInfo, long> backgroundJobRepository, IUnitOfWorkManager unitOfWorkManager)
        {
            _backgroundJobRepository = backgroundJobRepository;
            _unitOfWorkManager = unitOfWorkManager;
        }

        public Task<BackgroundJobInfo> GetAsync(long jobId) => InUnitOfWork(() => _backgroundJobRepository.FirstOrDefaultAsync(jobId));

        public BackgroundJobInfo Get(long jobId) => AsyncHelper.RunSync(() => GetAsync(jobId));

        public Task InsertAsync(BackgroundJobInfo jobInfo) => InUnitOfWork(() => _backgroundJobRepository.InsertAsync(jobInfo));

        public void Insert(BackgroundJobInfo jobInfo) => AsyncHelper.RunSync(() => InsertAsync(jobInfo));

        /// <summary>
        /// Jobs not abandoned whose next try time has come, by priority, then try count, then next try time.
        /// </summary>
        public Task<List<BackgroundJobInfo>> GetWaitingJobsAsync(int maxResultCount) => InUnitOfWork(() =>
            Task.FromResult(_backgroundJobRepository.GetAll()
                .Where(t => !t.IsAbandoned && t.NextTryTime <= Clock.Now)
                .OrderByDescending(t => t.Priority)
                .ThenBy(t => t.TryCount)
                .ThenBy(t => t.NextTryTime)
                .Take(maxResultCount)
                .ToList()));

        public List<BackgroundJobInfo> GetWaitingJobs(int maxResultCount) => AsyncHelper.RunSync(() => GetWaitingJobsAsync(maxResultCount));

        public Task DeleteAsync(BackgroundJobInfo jobInfo) => InUnitOfWork(() => _backgroundJobRepository.DeleteAsync(jobInfo));

        public void Delete(BackgroundJobInfo jobInfo) => AsyncHelper.RunSync(() => DeleteAsync(jobInfo));

        public Task UpdateAsync(BackgroundJobInfo jobInfo) => InUnitOfWork(() => _backgroundJobRepository.UpdateAsync(jobInfo));

        public void Update(BackgroundJobInfo jobInfo) => AsyncHelper.RunSync(() => UpdateAsync(jobInfo));

        private async Task InUnitOfWork(Func<Task> action)
        {
            using (var uow = _unitOfWorkManager.Begin())
            {
                await action();
                await uow.CompleteAsync();
            }
        }

        private async Task<T> InUnitOfWork<T>(Func<Task<T>> action)
        {
            using (var uow = _unitOfWorkManager.Begin())
            {
                var result = await action();
                await uow.CompleteAsync();
                return result;
            }
        }
    }
}
