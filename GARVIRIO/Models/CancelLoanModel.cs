/*
 * Request body that identifies the loan to cancel by its queueID alone.
 */
namespace GARVIRIO.Models {    
    
    public class CancelLoanModel
    {
        public int queueID { get; set; }        
    }
   
}
