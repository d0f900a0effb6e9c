/*
 * Flat read model for listing external persons, marked NotMapped so no table is created for it.
 * Each row carries identification, company name, person type, creation time and the deletion flag.
 */
using System;
using System.ComponentModel.DataAnnotations.Schema;

namespace Peltafen.Compliance.People.Externals
{
    [NotMapped]
    public class ExternalPersonListView
    {
        public long Id { get; set; }

        public int TenantId { get; set; }

        public string Name { get; set; }

        public string Identification { get; set; }

        public string IdentificationTypeName { get; set; }

        public string EmpresaName { get; set; }

        public byte PersonType { get; set; }

        public DateTime CreationTime { get; set; }

        public bool IsDeleted { get; set; }
    }
}
