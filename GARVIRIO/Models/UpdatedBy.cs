/*
 * Same shape as ApprovedBy; the name parts are object, so any value fits.
 */
namespace GARVIRIO.Models
{
    public class UpdatedBy
    {
        public object initial { get; set; } 
        public object firstName { get; set; } 
        public object lastName { get; set; } 
        public bool isDisabled { get; set; }
    }
}
