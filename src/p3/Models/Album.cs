/*
 * An Album row with an id and a name; its Photos collection starts as an empty set.
 */
namespace p3.Models
{
    using System.Collections.Generic;

    public class Album
    {
        public Album()
        {
            this.Photos = new HashSet<Photo>();
        }

        public int Id { get; set; }
        public string AlbumName { get; set; }

        public virtual ICollection<Photo> Photos { get; set; }
    }
}
