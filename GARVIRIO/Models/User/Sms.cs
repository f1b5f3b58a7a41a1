/*
 * Carries a nullable SMS code string in a lowercase code property.
 */
namespace GARVIRIO.Models.User
{
    public class Sms
    {
        public string? code { get; set; }
    }
}
