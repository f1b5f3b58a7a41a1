/*
 * Pairs a TilaPackage with a signature string.
 */
namespace GARVIRIO.Models
{
    public class TilaPackageModel
    {
        public TilaPackage tilaPackage { get; set; }

        public string signature { get; set; }
    }
}
