/*
 * Wraps the indexed list of sections that make up an addendum package.
 */
namespace GARVIRIO.Models
{
    using System.Collections.Generic;
    
    public class AddendumPackage
    {
        public IList<Section> sections { get; set; }
    }    
}
