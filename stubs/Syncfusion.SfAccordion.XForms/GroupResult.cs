// Stand-in for Syncfusion.Data.GroupResult (Syncfusion data grouping): one group of records, its key and
// whether it is shown expanded.
namespace Syncfusion.Data
{
    public class GroupResult
    {
        public object Key { get; set; }

        public bool IsExpanded { get; set; }
    }
}
