using System;
using System.ComponentModel.DataAnnotations.Schema;
using Abp.Domain.Entities;
using Abp.Domain.Entities.Auditing;

namespace Peltafen.Compliance.Authorization.Delegation
{
    /// <summary>
    /// Lets the target user act as the source user from StartTime to EndTime.
    /// </summary>
    [Table("UserDelegations")]
    public class UserDelegation : FullAuditedEntity<long>, IMayHaveTenant
    {
        public int? TenantId { get; set; }

        public long SourceUserId { get; set; }

        public long TargetUserId { get; set; }

        public DateTime StartTime { get; set; }

        public DateTime EndTime { get; set; }
    }
}
