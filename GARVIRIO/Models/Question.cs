/*
 * A rating question with an int range from min to max and a text label for each end.
 */
namespace GARVIRIO.Models
{
    public class Question
    {
        public int questionID { get; set; }

        public string question { get; set; }

        public int min { get; set; }

        public string minLabel { get; set; }

        public int max { get; set; }

        public string maxLabel { get; set; }
    }
}
