/*
 * Tenant entity that adds subscription state, logo and custom CSS references, a template flag and
 * company, tax and contact details to the framework tenant. A null SubscriptionEndDateUtc means an
 * unlimited subscription. UpdateSubscriptionDateForPayment moves that date according to the kind
 * of payment and its period, and CalculateRemainingHoursCount reports the whole days left,
 * expressed in hours.
 */
using Abp;
using Abp.Domain.Entities.Auditing;
using Abp.MultiTenancy;
using Abp.Timing;
using Peltafen.Compliance.Authorization.Roles;
using Peltafen.Compliance.Authorization.Users;
using Peltafen.Compliance.Editions;
using Peltafen.Compliance.MultiTenancy.Payments;
using System;
using System.ComponentModel.DataAnnotations;

namespace Peltafen.Compliance.MultiTenancy
{
	/// <summary>
	/// Represents a tenant in the system.
	/// A tenant is a isolated customer for the application
	/// which has it's own users, roles and other applicaton entities.
	/// </summary>
	public partial class Tenant : AbpTenant<User>
	{
		/// <summary>
		/// Upper length for LogoFileType, enforced through its MaxLength attribute.
		/// </summary>
		public const int MaxLogoMimeTypeLength = 64;

		public DateTime? SubscriptionEndDateUtc { get; set; }
		
		public bool IsInTrialPeriod { get; set; }

		public virtual Guid? CustomCssId { get; set; }
		
		public virtual Guid? LogoId { get; set; }

		[MaxLength(MaxLogoMimeTypeLength)]
		public virtual string LogoFileType { get; set; }
		
		public SubscriptionPaymentType SubscriptionPaymentType { get; set; }

		public virtual bool IsTemplate { get; set; }

		// Datos Tenant (desde alta B1)
		[MaxLength(256)]
		public virtual string RazonSocial { get; set; }

		[MaxLength(256)]
		public virtual string Domicilio { get; set; }

		[MaxLength(128)]
		public virtual string Pais { get; set; }

		[MaxLength(128)]
		public virtual string Provincia { get; set; }

		[MaxLength(128)]
		public virtual string Ciudad { get; set; }

		[MaxLength(128)]
		public virtual string Comuna { get; set; }

		[MaxLength(32)]
		public virtual string CodigoPostal { get; set; }

		[MaxLength(32)]
		public virtual string Telefono { get; set; }

		[MaxLength(256)]
		public virtual string Mail { get; set; }

		[MaxLength(256)]
		public virtual string Web { get; set; }

		[MaxLength(256)]
		public virtual string Sector { get; set; }

		[MaxLength(32)]
		public virtual string Moneda { get; set; }

		[MaxLength(256)]
		public virtual string DomicilioFiscal { get; set; }

		[MaxLength(32)]
		public virtual string DocumentoFiscal { get; set; }

		[MaxLength(256)]
		public virtual string CondicionIva { get; set; }

		public virtual bool? GranContribuyente { get; set; }

		[MaxLength(128)]
		public virtual string ContactoNombre { get; set; }

		[MaxLength(128)]
		public virtual string ContactoApellido { get; set; }

		[MaxLength(256)]
		public virtual string ContactoMail { get; set; }

		[MaxLength(256)]
		public virtual string ContactoCargo { get; set; }

		public virtual bool? EsPep { get; set; }

		/// <summary>
		/// A logo counts as present whenever LogoId is set, whatever LogoFileType holds.
		/// </summary>
		public virtual bool HasLogo()
		{
			return LogoId != null;
		}

		public void ClearLogo()
		{
			LogoId = null;
			LogoFileType = null;
		}
		
		/// <summary>
		/// Extend and Upgrade need an existing end date and fail Check.NotNull without one; payment
		/// types outside the three handled cases leave the date as it is.
		/// </summary>
		public void UpdateSubscriptionDateForPayment(PaymentPeriodType paymentPeriodType, EditionPaymentType editionPaymentType)
		{
			switch (editionPaymentType)
			{
				case EditionPaymentType.NewRegistration:
					var subscriptionEndDateUtc = CalculateSubscriptionEndDateUtcForProcessedPayment(paymentPeriodType);
					if (SubscriptionEndDateUtc.HasValue)
					{
						//Later, subscription update might be processed, so we'll update which one is later.
						SubscriptionEndDateUtc = subscriptionEndDateUtc > SubscriptionEndDateUtc.Value
							? subscriptionEndDateUtc
							: SubscriptionEndDateUtc.Value;
					}
					else
					{
						SubscriptionEndDateUtc = subscriptionEndDateUtc;
					}
					break;
				case EditionPaymentType.Extend:
					Check.NotNull(SubscriptionEndDateUtc, nameof(SubscriptionEndDateUtc));
					// Extend adds the full period to the current end and keeps its time of day.
					SubscriptionEndDateUtc = SubscriptionEndDateUtc.Value.AddDays(paymentPeriodType.ToDays());
					break;
				case EditionPaymentType.Upgrade:
					Check.NotNull(SubscriptionEndDateUtc, nameof(SubscriptionEndDateUtc));
					// Upgrade counts the whole days left between the dates and starts the new
					// period from now minus those days; if ToDays gives 30 and 10 days remain, the
					// end becomes now plus 20 days.
					var daysLeftToRemove = (SubscriptionEndDateUtc.Value.Date - Clock.Now.Date).TotalDays;
					SubscriptionEndDateUtc = Clock.Now.AddDays(paymentPeriodType.ToDays() - daysLeftToRemove);
					break;
				default:
					//No change on subscription datetime
					break;
			}
		}

		private DateTime CalculateSubscriptionEndDateUtcForProcessedPayment(PaymentPeriodType paymentPeriodType)
		{
			// With no end date, or one not after today, the period starts today and counts today
			// itself, so a ToDays of 30 gives today plus 29; otherwise the period is added to the
			// existing end date.
			var subscriptionEndDate = SubscriptionEndDateUtc == null || SubscriptionEndDateUtc.Value.Date <= Clock.Now.Date
				? Clock.Now.Date.AddDays(paymentPeriodType.ToDays() - 1)
				: SubscriptionEndDateUtc.Value.Date.AddDays(paymentPeriodType.ToDays());
			// An existing end time of day below 0.99999 of a day is carried over, so an end at
			// 10:00 stays at 10:00 on the new date.
			if (SubscriptionEndDateUtc != null && SubscriptionEndDateUtc.Value.TimeOfDay.TotalDays < 0.99999)
			{
				return subscriptionEndDate.AddSeconds(SubscriptionEndDateUtc.Value.TimeOfDay.TotalSeconds);
			}

			// Without a carried time, the end is the last millisecond of that day, for example
			// 23:59:59.999 on today plus 29 days.
			return subscriptionEndDate.AddDays(1).AddMilliseconds(-1);
		}

		/// <returns>Returns -1 if given tenant does not have expire date</returns>
		public int CalculateRemainingHoursCount()
		{
			if (SubscriptionEndDateUtc == null) return -1;

			// Times of day are dropped, so the result is always a multiple of 24: ending tomorrow
			// gives 24, ending today gives 0 and a past end gives a negative multiple, never -1.
			var diff = SubscriptionEndDateUtc.Value.Date - Clock.Now.Date;

            return (int)diff.TotalHours;
        }

		public bool HasUnlimitedTimeSubscription()
		{
			return SubscriptionEndDateUtc == null;
		}
	}
}
