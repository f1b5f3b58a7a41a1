namespace GARVIRIO.Models
{//We need only the cell and home phone.
    public class CustomerPhoneDTO
    {
        public string HomePhone { get; set; }

        public string CellPhone { get; set; }

        /// <summary>
        /// Copies just the two phone numbers from the customer. Passing a null customer throws
        /// NullReferenceException.
        /// </summary>
        public CustomerPhoneDTO(Customer c)
        {
            HomePhone = c.HomePhone;
            CellPhone = c.CellPhone;
        }
    }
}
