/*
 * One named option with a probability and a payment count.
 */
namespace GARVIRIO.Models
{
    public class Recommended
    {
        public string name { get; set; }

        public double probability { get; set; }

        public int payments { get; set; }
    }
}
