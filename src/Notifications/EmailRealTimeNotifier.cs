/*
 * Delivers notifications by e-mail to recipients who are not online. SendNotificationsAsync looks
 * up each notification's user in that notification's tenant and keeps the users that
 * IsUserConnectedAsync reports as not connected. It then hands those users, together with the full
 * notification array, to SendEmailsAsync. SetTemplate wraps a body in a fixed HTML layout with a
 * footer.
 */
using System.Collections.Generic;
using System.Net.Mail;
using System.Threading.Tasks;
using Abp.Dependency;
using Abp.Net.Mail;
using Abp.Notifications;
using Peltafen.Compliance.Authorization.Users;

namespace Peltafen.Compliance.Notifications;

public partial class EmailRealTimeNotifier : IRealTimeNotifier, ITransientDependency
{
    public async Task SendNotificationsAsync(UserNotification[] userNotifications)
    {
        var users = new List<User>();
        
        foreach (var userNotification in userNotifications)
        {
            // The tenant is set before each lookup because one batch may hold notifications from
            // different tenants.
            await WorkScope.SetTenantIdAsync(userNotification.TenantId);
            
            var user = await UserManager.FindByIdAsync(userNotification.UserId.ToString());
            
            if (!await IsUserConnectedAsync(user))
            {
                users.Add(user);
            }
        }

        // The whole notification array is passed along with the filtered users, not only the
        // notifications of those users.
        await SendEmailsAsync(users, userNotifications);
    }

    public static string SetTemplate(string title, string subTitle, string body)
    {
        // Only the exact {title} and {body} tokens are replaced, so the CSS braces stay as they
        // are. The body is inserted as raw markup and may contain HTML.
        return @"
<html>
	<head>
		<title>{title}</title>
		<style type='text/css'>
			.d3-container {max-width: 650px; width: 100%; font-family:Calibri; color:#005DAA;}
			.d3-subtexto {color:#005DAA;text-align:justify;padding: 0 0px 0 0;margin-bottom: 10px;}
			.d3-header {background-size: contain; color-adjust: exact !important; -webkit-print-color-adjust:exact !important;}
			.d3-descargo {font-size:10px;margin-top:1rem}
			body { height: 1px; -webkit-print-color-adjust:exact !important; }
		</style>
	</head>
	<body>
		<div class='d3-container'>
			<p class='d3-subtexto'>
				<font size='3'>{body}</font>
			</p>
			<br />
			<p class='d3-subtexto'>
				<font size='2'>
					Avenida Principal 1000 - Ciudad Ejemplo
					<br />
					www.inspecciones.example
					<br />
					<br />
					Descargo de Responsabilidad
					<br />
					Este mensaje fue enviado por una dirección de correo electrónico no monitoreada, por lo que le solicitamos no la responda, si tiene mayor información por favor consulte nuestras políticas de servicio en www.inspecciones.example sección Política de Privacidad.
				</font>
			</p>
		</div>
	</body>
</html>".Replace("{title}", title).Replace("{subTitle}", subTitle).Replace("{body}", body);
    }
}
