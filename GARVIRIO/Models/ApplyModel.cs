/*
 * Three small request shapes: sign-up details for a new account, a SendMFA request naming a user,
 * a numeric channel and a destination, and a single free-text survey comment.
 */
namespace GARVIRIO.Models
{
    public class ApplyModel
    {
        public string firstName { get; set; }
        public string middleInitial { get; set; }
        public string lastName { get; set; }
        public string state { get; set; }
        public string password { get; set; }
        public string email { get; set; }
        public string cellPhone { get; set; }
    }
    public class SendMFA
    {
        public string UserName { get; set; }
        public int ChannelId { get; set; }
        public string destination { get; set; }
        public bool IsAccountCreate { get; set; }
    }
    public class SendSurveyCommentsModel
    {
        public string comment { get; set; }
    }
}
