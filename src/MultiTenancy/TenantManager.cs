/*
 * Tenant manager that creates a tenant together with its static roles, a fully privileged admin
 * user and synchronized host data in one unit of work. It also maintains subscriptions: it
 * validates editions, prices upgrades, applies payments to a tenant's edition and end date, and
 * ends expired subscriptions. Every tenant update also copies edition settings when the
 * host-default theme setting is on, and clears the tenant settings cache.
 */
using System;
using System.Linq;
using System.Security.Cryptography;
using System.Threading.Tasks;
using Abp.Authorization;
using Abp.Authorization.Roles;
using Abp.Authorization.Users;
using Abp.Configuration;
using Abp.Domain.Repositories;
using Abp.Domain.Uow;
using Abp.Extensions;
using Abp.IdentityFramework;
using Abp.MultiTenancy;
using Abp.Runtime.Caching;
using Abp.Runtime.Security;
using Abp.Runtime.Session;
using Abp.UI;
using Abp.Zero.Configuration;
using Microsoft.AspNetCore.Identity;
using Peltafen.Compliance.Authorization;
using Peltafen.Compliance.Authorization.Roles;
using Peltafen.Compliance.Authorization.Users;
using Peltafen.Compliance.Editions;
using Peltafen.Compliance.MultiTenancy.Payments;
using Peltafen.Compliance.OrganizationUnitEx;
using Peltafen.Compliance.Configuration;

namespace Peltafen.Compliance.MultiTenancy
{
	/// <summary>
	/// Tenant manager.
	/// </summary>
	public partial class TenantManager : AbpTenantManager<Tenant, User>
	{
		public Abp.Runtime.Session.IAbpSession AbpSession { get; set; }

		public async Task<int> CreateWithAdminUserAsync(string tenancyName, string name, string adminPassword,
			string adminEmailAddress, string connectionString, bool isActive, int? editionId,
			bool shouldChangePasswordOnNextLogin, bool sendActivationEmail, DateTime? subscriptionEndDate, bool isInTrialPeriod, string emailActivationLink,
			string razonSocial = "", string domicilio = "", string pais = "", string provincia = "", string ciudad = "",
			string comuna = "", string codigoPostal = "", string telefono = "", string mail = "", string web = "",
			string sector = "", string moneda = "", string domicilioFiscal = "", string documentoFiscal = "",
			string condicionIva  = "", bool? granContribuyente = null, string contactoNombre = "", string contactoApellido = "",
			string contactoMail = "" , string contactoCargo = "", bool? esPep = null, bool isTemplate = false)
		{
            // Validation runs before any unit of work starts, so a missing or trial-incapable
            // edition fails before anything is written.
            await CheckEditionAsync(editionId, isInTrialPeriod);

			using (var uow = UnitOfWorkManager.Begin())
			{
				// A blank connection string is stored as null and any other is encrypted; the end
				// date is converted to UTC.
				var tenant = new Tenant(tenancyName, name)
				{
					IsActive = isActive,
					EditionId = editionId,
					IsInTrialPeriod = isInTrialPeriod,
					ConnectionString = connectionString.IsNullOrWhiteSpace() ? null : SimpleStringCipher.Instance.Encrypt(connectionString),
					SubscriptionEndDateUtc = subscriptionEndDate?.ToUniversalTime(),
					IsTemplate = isTemplate,
					RazonSocial = razonSocial,
					Domicilio = domicilio,
					Pais = pais,
					Provincia = provincia,
					Ciudad = ciudad,
					Comuna = comuna,
					CodigoPostal = codigoPostal,
					Telefono = telefono,
					Mail = mail,
					Web = web,
					Sector = sector,
					Moneda = moneda,
					DomicilioFiscal = domicilioFiscal,
					DocumentoFiscal = documentoFiscal,
					CondicionIva = condicionIva,
					GranContribuyente = granContribuyente,
					ContactoApellido = contactoApellido,
					ContactoNombre = contactoNombre,
					ContactoMail = contactoMail,
					ContactoCargo = contactoCargo,
					EsPep = esPep,
				};

				await CreateAsync(tenant);
				await _unitOfWorkManager.Current.SaveChangesAsync(); //To get new tenant's id.
				
				// The new tenant's roles, admin user and synchronized data are read and written in that tenant.
				using (_unitOfWorkManager.Current.SetTenantId(tenant.Id))
				{
				//Create static roles for new tenant
				CheckErrors(await _roleManager.CreateStaticRoles(tenant.Id));

				await _unitOfWorkManager.Current.SaveChangesAsync(); //To get static role ids

				//grant all permissions to admin role
				var adminRole = _roleManager.Roles.Single(r => r.Name == StaticRoleNames.Tenants.Admin);
				// The Single lookup above throws unless exactly one role carries the admin name.
				await _roleManager.GrantAllPermissionsAsync(adminRole);

				//Create admin user for the tenant
				var adminUser = User.CreateTenantAdminUser(tenant.Id, adminEmailAddress);

				//Configure Custom Password, or a random one when none is given
				if (adminPassword.IsNullOrWhiteSpace())
					adminPassword = RandomNumberGenerator.GetHexString(16);
				// When no password is given, 16 random hex characters are used; the plain value
				// stays in adminPassword for the activation email.
				adminUser.Password = UserManager.PasswordHasher.HashPassword(adminUser, adminPassword);

				//Configure Login & Password
				adminUser.UserName = adminEmailAddress;
				adminUser.ShouldChangePasswordOnNextLogin = shouldChangePasswordOnNextLogin;
				// The address counts as confirmed only when no activation email will be sent.
				adminUser.IsEmailConfirmed = !sendActivationEmail;
				adminUser.IsLockoutEnabled = false; 
				adminUser.IsTwoFactorEnabled = false;
				adminUser.Name = name;
				adminUser.EmailAddress = adminEmailAddress;

				// CheckErrors turns a failed identity result into an exception, which aborts the
				// whole creation.
				CheckErrors(await UserManager.CreateAsync(adminUser));
				await _unitOfWorkManager.Current.SaveChangesAsync(); //To get admin user's id

				//Assign admin user to role!
				CheckErrors(await UserManager.AddToRoleAsync(adminUser, adminRole.Name));
				await _unitOfWorkManager.Current.SaveChangesAsync();
				//--------------------------------------------------

				//Notify database syncronization service of the new tenant.
				foreach (var syncronizationService in _hostDataSyncronizationServices.OrderByDescending(x => x.Priority))
				{
					// Services run one after another in descending Priority order, inside the new
					// tenant's scope.
					await syncronizationService.OnNewTenantCreatedAsync(tenant);
				}

				//Send the activation e-mail with the admin's password
				if (sendActivationEmail)
				{
					// A fresh confirmation code is set before sending, and the email carries the
					// plain password.
					adminUser.SetNewEmailConfirmationCode();
					await _userEmailer.SendEmailActivationLinkAsync(adminUser, emailActivationLink, adminPassword);
				}
				}
				
				// Only this call completes the unit of work, so an exception anywhere earlier
				// leaves none of the tenant, roles or user committed.
				await uow.CompleteAsync();
				
				return tenant.Id;
			}
		}

		/// <summary>
		/// Accepts a null edition id; otherwise it throws a user-friendly exception when the
		/// edition is missing, or when a trial is requested for an edition without a TrialDayCount.
		/// </summary>
		public async Task CheckEditionAsync(int? editionId, bool isInTrialPeriod)
		{
			if (editionId == null) return;

			//Check for editions
			var edition = await _editionRepository.FirstOrDefaultAsync(editionId.Value);
			if (edition == null)
			{
				throw new UserFriendlyException("Could not found the edition, id: " + editionId.Value);
			}

			//Trial control
			if(isInTrialPeriod && !edition.TrialDayCount.HasValue)
			{
				throw new UserFriendlyException($"Edition '{edition.DisplayName}'' can not be used as trial edition since it's trial period is undefined.");
			}
		}

		protected virtual void CheckErrors(IdentityResult identityResult)
		{
			identityResult.CheckErrors(LocalizationManager);
		}

		public decimal GetUpgradePrice(SubscribableEdition currentEdition, SubscribableEdition targetEdition, int totalRemainingHourCount, PaymentPeriodType paymentPeriodType)
		{
			if (currentEdition == null)
			{
				throw new ArgumentException($"{nameof(currentEdition)} is null");
			}

			if (targetEdition == null)
			{
				throw new ArgumentException($"{nameof(targetEdition)} is null");
			}

			// The price difference for one period is broken down to an hourly rate by dividing it
			// by the period's days, PaymentConsts.PeriodDayCount and
			// PaymentConsts.HourlyDurationsPerDay in that order, and is then multiplied by the
			// remaining hours; a cheaper target gives a negative price.
			return (targetEdition.GetPaymentAmount(paymentPeriodType) - currentEdition.GetPaymentAmount(paymentPeriodType))
				/ paymentPeriodType.ToDays() / PaymentConsts.PeriodDayCount / PaymentConsts.HourlyDurationsPerDay * totalRemainingHourCount;
		}

		public async Task<Tenant> UpdateTenantAsync(int tenantId, bool isActive, bool? isInTrialPeriod, PaymentPeriodType? paymentPeriodType, int editionId, EditionPaymentType editionPaymentType)
		{
			var tenant = await GetByIdAsync(tenantId);

			tenant.IsActive = isActive;
			// A null period means a manual payment: the date is still moved using a weekly period,
			// and the payment type becomes Manual instead of RecurringAutomatic.
			tenant.UpdateSubscriptionDateForPayment(paymentPeriodType ?? PaymentPeriodType.Weekly, editionPaymentType);
			tenant.SubscriptionPaymentType = paymentPeriodType == null ? SubscriptionPaymentType.Manual : SubscriptionPaymentType.RecurringAutomatic;

			if (isInTrialPeriod != null)
			{
				tenant.IsInTrialPeriod = isInTrialPeriod.Value;
			}

			// The edition changes only for these four payment types; any other type keeps the
			// tenant's current edition.
			switch (editionPaymentType)
			{
				case EditionPaymentType.NewRegistration:
				case EditionPaymentType.BuyNow:
				case EditionPaymentType.Extend:
				case EditionPaymentType.Upgrade:
					tenant.EditionId = editionId;
					break;
			}

			// Nothing is saved here; the changes remain on the returned tenant.
			return tenant;
		}

		public async Task<EndSubscriptionResult> EndSubscriptionAsync(Tenant tenant, SubscribableEdition edition, DateTime nowUtc)
		{
			// Acts only on an active tenant with an end date whose day is today or earlier;
			// otherwise it reports Success without making changes.
			if (!tenant.HasUnlimitedTimeSubscription() && tenant.IsActive && tenant.SubscriptionEndDateUtc.Value.ToDateOnlyUtc() <= nowUtc.ToDateOnlyUtc())
			{
				if (edition.IsFree)
				{
					// A free edition is left untouched and reported as AlreadyFreeEdition.
					return EndSubscriptionResult.AlreadyFreeEdition;
				}

				// Clearing the end date makes the subscription unlimited, so the expiry workers
				// skip the tenant from then on, while the tenant moves to the edition's
				// ExpiringEditionId.
				tenant.SubscriptionEndDateUtc = null;
				tenant.EditionId = edition.ExpiringEditionId;
				// Saving goes through the UpdateAsync override below, so the new edition's
				// settings and the cache removal are applied.
				await UpdateAsync(tenant);
			}

			return EndSubscriptionResult.Success;
		}

		public override async Task UpdateAsync(Tenant tenant)
		{
			await base.UpdateAsync(tenant);

			var useHostDefaultSettings = await SettingManager.GetSettingValueAsync<bool>(AppSettings.TenantManagement.UseHostDefaultTenantTheme);
			// A null EditionId fails the comparison, so tenants without an edition get no settings
			// copied.
			if (useHostDefaultSettings && tenant.EditionId > 0)
			{
				var edition = (SubscribableEdition)await _editionManager.GetByIdAsync(tenant.EditionId.Value);
				if (edition.AppSettings != null)
				{
					foreach (var setting in edition.AppSettings)
					{
						// Each of the edition's AppSettings is written as a tenant-level setting.
						await SettingManager.ChangeSettingForTenantAsync(tenant.Id, setting.Key, setting.Value);
					}
				}
			}

			// The tenant's cached settings are removed last, so later reads pick up the new
			// values.
			await _cacheManager
				.GetTenantSettingsCache()
				.RemoveAsync(tenant.Id);
		}
		
		private readonly IRepository<SubscribableEdition> _editionRepository;
		private readonly ICacheManager _cacheManager;
	}
}
