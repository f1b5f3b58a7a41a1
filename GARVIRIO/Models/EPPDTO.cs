/*
 * Small request and response shapes: payment-plan contract sections with an untyped signature, a
 * single due or extension date, an HTML document string, a validity flag and a message.
 */
using System;
using System.Collections.Generic;

namespace GARVIRIO.Models
{
    public class PaymentPlanContract
    {
        public IList<Section> Sections { get; set; }
        public object Signature { get; set; }
    }
    public class DueOrExtDateModel
    {
        public DateTime dueDate { get; set; }
    }
    public class DocumentModel
    {
        public string _html { get; set; }
    }

    public class IsCustomerModel
    {
        public bool valid { get; set; }
    }

    public class JsonResponseMsg
    {
        public string message { get; set; }
    }
}
