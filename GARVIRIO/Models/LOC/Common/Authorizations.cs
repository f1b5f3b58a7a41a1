/*
 * The result type of RestService's statement authorization create and cancel calls.
 */
namespace GARVIRIO.Models.LOC.Common
{
    public class Authorizations
    {
    }
}
