using Mivotor.Chromeleon.Common.Notifications;
using Mivotor.Chromeleon.CommonControls.Notifications;

namespace Mivotor.AdminConsole.UserManager.Common
{
    /// <summary>
    /// Whether the recipients typed into an <see cref="EmailUserNameControl"/> are valid, and
    /// why not: e-mail addresses only, or addresses and known user names, empty where the control
    /// allows it. (014's control declares no validity of its own; these ask 012's e-mail checks.)
    /// </summary>
    internal static class EmailUserNameControlValidation
    {
        /// <summary>True when every recipient of the control is valid.</summary>
        public static bool IsValid(this EmailUserNameControl control)
        {
            return string.IsNullOrEmpty(ErrorText(control));
        }

        /// <summary>Why the control's recipients are not valid; empty when they are.</summary>
        public static string ErrorText(this EmailUserNameControl control)
        {
            return control.OnlyAllowEmailAddresses
                ? control.Text.ValidateEmailAddressList(control.AllowEmptyValue)
                : control.Text.ValidateEmailOrUserList(control.AllowEmptyValue);
        }
    }
}
