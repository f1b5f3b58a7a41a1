/*
 * Line-of-credit card type; it declares no members of its own.
 */
namespace GARVIRIO.Models.LOC
{
    public class Card
    {
    }
}
