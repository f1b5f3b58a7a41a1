/*
 * Contract RestService returns when fetching or posting a line-of-credit statement skip.
 */
namespace GARVIRIO.Models.LOC.Contracts
{
    public class LOCContract
    {
    }
}
