/*
 * Untyped initial, first name and last name, plus a bool disabled flag.
 */
namespace GARVIRIO.Models
{
    public class LockedBy
    {
        public object initial { get; set; }
        public object firstName { get; set; }
        public object lastName { get; set; }
        public bool isDisabled { get; set; }
    }
}
