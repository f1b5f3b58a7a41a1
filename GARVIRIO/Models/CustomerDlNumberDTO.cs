/*
 * Carries a single DlNumber string and nothing else.
 */
namespace GARVIRIO.Models
{
    public class CustomerDlNumberDTO
    {
        public string DlNumber { get; set; }
    }
}
