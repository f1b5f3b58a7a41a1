/*
 * Contract content with css, start, end and page-break strings alongside the sections, discounts,
 * signature and three opt-in flags.
 */
using System.Collections;
using System.Collections.Generic;

namespace GARVIRIO.Models
{
    public class ContractsModel
    {
        public string css { get; set; }

        public string start { get; set; }

        public string end { get; set; }

        public string pageBreak { get; set; }

        public IList<Section> Sections { get; set; }

        public Discount discount { get; set; }

        /// <summary>
        /// Untyped here, unlike the ReferralDiscount type that Contract uses.
        /// </summary>
        public object referralDiscount { get; set; }

        public bool isSigned { get; set; }

        public string signature { get; set; }
        public bool autoACH { get; set; }
        public bool autoDebit { get; set; }
        public bool marketing { get; set; }
    }
}
