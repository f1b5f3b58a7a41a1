/*
 * Property bag whose name parts are typed object, so any value or null fits.
 */
namespace GARVIRIO.Models
{
    public class ApprovedBy
    {
        public object initial { get; set; } 
        public object firstName { get; set; } 
        public object lastName { get; set; } 
        public bool isDisabled { get; set; }
    }
}
