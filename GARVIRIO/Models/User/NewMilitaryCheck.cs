/*
 * Records a military check with its ID, creation time, NewMilitaryStatus and contract text typed
 * as object.
 */
using System;

namespace GARVIRIO.Models.User
{
    public class NewMilitaryCheck
    {
        public object? contractText { get; set; }

        public int militaryCheckID { get; set; }

        public DateTime createdOn { get; set; }

        public NewMilitaryStatus militaryStatus { get; set; }
    }
}
