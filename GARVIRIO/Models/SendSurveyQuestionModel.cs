/*
 * Pairs a questionID with the rating given for it.
 */
namespace GARVIRIO.Models
{
    public class SendSurveyQuestionModel
    {
        public int questionID { get; set; }

        public int rating { get; set; }
    }
}
