/*
 * Plain address holder with four string parts and no checks; unset parts stay null.
 */
namespace GARVIRIO.Models
{
    /// <summary> A customer's address </summary>
    public class Address
    {
        public string street { get; set; }

        public string city { get; set; }

        public string state { get; set; }

        public string zip { get; set; }
    }
}
