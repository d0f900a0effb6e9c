/*
 * Models a party with its identification, name, type and commercial links. Its Customer and
 * Supplier records and its Domicilio addresses hang off it through navigation properties.
 * Creation, modification and deletion auditing come from FullAuditedEntity.
 */
using Abp.Authorization.Users;
using Abp.Domain.Entities.Auditing;
using Abp.MultiTenancy;
using Peltafen.Compliance.Commons;
using Peltafen.Compliance.People.Customers;
using Peltafen.Compliance.People.Suppliers;
using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;

namespace Peltafen.Compliance.People
{
    [MultiTenancySide(MultiTenancySides.Tenant)]
    [Table("Person", Schema = "People")]
    public class Person : FullAuditedEntity<long>
    {
        [Required]
        public int TenantId { get; set; }
        /// <summary>
        /// Identification.
        /// </summary>
        [Required]
        [MaxLength(128)]
        public string Identification { get; set; }

        [Required]
        public long IdentificationTypeId { get; set; }

        /// <summary>
        /// Removes every dot and hyphen and changes nothing else, so "20-12345678-9" becomes
        /// "20123456789". A null argument throws NullReferenceException. The Identification setter
        /// does not call this, so a stored value is normalized only if callers pass it through here
        /// first.
        /// </summary>
        public static string NormalizeIdentification(string identification)
        {
            // NIF Normalization
            return identification.Replace(".", "").Replace("-", "");
        }
        
        public int? EmpresaId { get; set; }

        /// <summary>
        /// PersonName.
        /// </summary>
        [Required]
        [MaxLength(256)]
        public string Name { get; set; }

        /// <summary>
        /// Type (PersonType).
        /// </summary>
        [Required]
        public PersonType PersonType { get; set; }

        #region Accountmaster fields

        /// <summary>
        /// IdAfip / rut.
        /// </summary>
        [MaxLength(128)]
        public string IdTributaria { get; set; }

        /// <summary>
        /// Empresa comercial.
        /// </summary>
        public int? EmpresaTransId { get; set; }

        /// <summary>
        /// Sucursal comercial
        /// </summary>
        public int? SucursalTransId { get; set; }

        #endregion

        public IdentificationType IdentificationType { get; set; }
        /// <summary>
        /// Empresa and EmpresaTrans are two references to the same type, keyed by EmpresaId and
        /// EmpresaTransId. Both keys are nullable, so either link may be absent independently of
        /// the other.
        /// </summary>
        public Empresa Empresa { get; set; }
        public Empresa EmpresaTrans { get; set; }
        public Sucursal SucursalTrans { get; set; }
        public Customer Customer { get; set; }
        public Supplier Supplier { get; set; }
        public ICollection<Domicilio> Addresses { get; set; }
    }
}
