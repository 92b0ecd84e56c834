/*
 * A Photo row naming an image file and the album it belongs to.
 */
namespace p3.Models
{
    public class Photo
    {
        public int Id { get; set; }
        public string imgName { get; set; }
        public int AlbumId { get; set; }

        public virtual Album Album { get; set; }
    }
}
