/*
 * Wraps a list of Section items, which stays null until assigned.
 */
using System.Collections.Generic;

namespace GARVIRIO.Models
{
    public class TilaPackage
    {
        public IList<Section> sections { get; set; }
    }
}
