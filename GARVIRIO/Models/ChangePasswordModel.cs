/*
 * Carries only the new password string; nothing here checks it.
 */
namespace GARVIRIO.Models
{
    public class ChangePasswordModel
    {
        public string NewPassword { get; set; }
    }
}
