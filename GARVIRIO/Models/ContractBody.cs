/*
 * Inherits every loan-terms field of LoanContractsDTO and adds the contract, its signature and an
 * admin-sign flag.
 */
namespace GARVIRIO.Models
{
    public class ContractBody : LoanContractsDTO
    {
        public Contract Contract { get; set; }

        public string Signature { get; set; }

        public bool AdminSign { get; set; }
    }
}
