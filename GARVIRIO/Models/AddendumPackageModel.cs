/*
 * Pairs an addendum package with the signature string submitted for it.
 */
namespace GARVIRIO.Models
{
    public class AddendumPackageModel
    {
        public AddendumPackage addendumPackage { get; set; }
        public string signature { get; set; }
    }
}
