/*
 * Flat, NotMapped read model for supplier lists. It combines person identification and company
 * name with risk assessment figures and a due diligence result.
 */
using System;
using System.ComponentModel.DataAnnotations.Schema;
using Peltafen.Compliance.People.DueDilligence;

namespace Peltafen.Compliance.People.Suppliers
{
    [NotMapped]
    public class SupplierListView
    {
        public long Id { get; set; }

        public long PersonId { get; set; }

        public int TenantId { get; set; }

        public string Name { get; set; }

        public string Identification { get; set; }

        public string IdentificationTypeName { get; set; }

        public string EmpresaName { get; set; }

        public byte PersonType { get; set; }

        /// <summary>
        /// Both risk assessment values are nullable and are null when no assessment figures are
        /// present.
        /// </summary>
        public int? RiskAssessmentIgr { get; set; }

        public decimal? RiskAssessmentPonderacionTotal { get; set;}

        /// <summary>
        /// Typed as the result enum with an nvarchar(24) column type, matching the stored text
        /// form; null when there is no result.
        /// </summary>
        [Column(TypeName = "nvarchar(24)")]
        public DueDilligenceProcessResult? DueDilligenceProcessResult { get; set; }

        public DateTime CreationTime { get; set; }

        public bool IsDeleted { get; set; }
    }
}
