/*
 * A value type, so copies are independent and an unset Origin has OriginID 0 and Name null.
 */
namespace GARVIRIO.Models
{
    public struct Origin
    {
        public int OriginID { get; set; }
        public string Name { get; set; }
    }
}
