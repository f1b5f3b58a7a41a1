namespace GARVIRIO.Models
{ /// <summary>
  /// Stores User account details
  /// </summary>
    public class CustomerProfile
    {
        public string Email { get; set; }

        public string Password { get; set; }
    }
}
