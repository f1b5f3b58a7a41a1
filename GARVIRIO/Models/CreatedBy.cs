/*
 * Same shape as ApprovedBy and UpdatedBy, but the name parts are strings.
 */
namespace GARVIRIO.Models
{
    public class CreatedBy
    {
        public string initial { get; set; } 
        public string firstName { get; set; } 
        public string lastName { get; set; } 
        public bool isDisabled { get; set; }
    }
}
