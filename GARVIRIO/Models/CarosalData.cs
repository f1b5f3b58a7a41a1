/*
 * Content for one CarosalData entry: header and body text, image URLs for the default and phone
 * layouts, left and right arrow images, and flags for whether the next and back controls are
 * visible.
 */
namespace GARVIRIO.Models
{
    public class CarosalData
    {
        public int Count { get; set; }
        public string HeaderDescription { get; set; }
        public string ContentDescription { get; set; }
        public string ImageUrlComment { get; set; }
        public string ImageUrl { get; set; }
        public string ImageUrlPhone { get; set; }
        public string LeftArrowImage { get; set; }
        public string RightArrowImage { get; set; }
        public bool IsNextVisible { get; set; }
        public bool IsBackVisible { get; set; }
    }
}
