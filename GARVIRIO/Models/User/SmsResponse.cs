/*
 * Wraps one boolean, valid, as an SMS response.
 */
namespace GARVIRIO.Models.User
{
    public class SmsResponse
    {
        public bool valid { get; set; }
    }
}
