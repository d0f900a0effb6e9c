using System;
using System.ComponentModel.DataAnnotations.Schema;
using Peltafen.Compliance.RiskMatrix.Operational;

namespace Peltafen.Compliance.People.Customers
{
    /// <summary>
    /// NotMapped keeps this flat list row out of the EF model, so it is filled by projection or by
    /// hand rather than queried as an entity.
    /// </summary>
    [NotMapped]
    public class CustomerListView
    {
        public long Id { get; set; }
        public long PersonId { get; set; }
        public int TenantId { get; set; }
        public string Name { get; set; }
        public string Identification { get; set; }
        public string IdentificationTypeName { get; set; }
        public string EmpresaName { get; set; }
        public byte PersonType { get; set; }
        public int? RiskAssessmentIgr { get; set; }
        public decimal? RiskAssessmentPonderacionTotal { get; set; }
        public DateTime? VencimientoKYC { get; set; }
        public DateTime CreationTime { get; set; }
        /// <summary>
        /// Carried as a plain field, so soft-deleted customers are left out only when whatever
        /// fills this list excludes them.
        /// </summary>
        public bool IsDeleted { get; set; }
      
    }
}
