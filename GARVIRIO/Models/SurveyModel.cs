/*
 * Survey ID with its Question list, which starts null.
 */
using System.Collections.Generic;

namespace GARVIRIO.Models
{
    public class SurveyModel
    {
        public List<Question> questions { get; set; }

        public int customerSurveyID { get; set; }
    }
}
