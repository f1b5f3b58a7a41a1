/*
 * Same fields as CreatedBy, but with PascalCase names.
 */
namespace GARVIRIO.Models
{
    public class Teller
    {
        public string Initial { get; set; }
        public string FirstName { get; set; }
        public string LastName { get; set; }
        public bool IsDisabled { get; set; }
    }
}
