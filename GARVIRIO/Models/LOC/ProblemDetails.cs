/*
 * Holds an error description with type, title, numeric status, detail and instance; only Status is
 * non-nullable.
 */
namespace GARVIRIO.Models.LOC
{
    public class ProblemDetails
    {
        public string? Type { get; set; }

        public string? Title { get; set; }
        
        public int Status { get; set; }

        public string? Detail { get; set; }

        public string? Instance { get; set; }
    }
}
