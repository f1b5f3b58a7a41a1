/*
 * Three strings, pathname, hash and search; pathname starts as "/Apply" until assigned, and the
 * other two start null.
 */
namespace GARVIRIO.Models
{
    public class DataCypher
    {
        public string pathname { get; set; } = "/Apply";
        public string hash { get; set; }
        public string search { get; set; }
    }
}
