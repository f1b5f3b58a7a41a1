using System;

namespace GARVIRIO
{
    /// <summary>
    /// Carries a proposal message with the reply contact details and the channels (email, phone,
    /// text) the sender prefers.
    /// </summary>
    public class PtpEmailProposal
    {
        public string Message { get; set; }
        public PreferredResponse PreferredResponse { get; set; }
    }
    public class  PreferredResponse
     {
        public string Email { get; set; }
        public DateTime Note { get; set; }
        public string PhoneNumber { get; set; }
        public bool UseEmail { get; set; }
        public bool UsePhone { get; set; }
        public bool UseText { get; set; }
    }
}
