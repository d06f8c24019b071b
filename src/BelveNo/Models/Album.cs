/*
 * Holds one album's data: its id, title and image, an optional release date, a creation time and
 * sales HTML, with its artist given by ArtistId and by an Artist reference.
 */
using System;

namespace BelveNo.Models
{
    public class Album
    {
        public int AlbumId { get; set; }
        public string Title { get; set; }
        public string Image { get; set; }

        public int ArtistId { get; set; }
        public Artist Artist { get; set; }

        public DateTime? ReleaseDate { get; set; }
        public DateTime DateCreated { get; set; }
        public string SalesHtml { get; set; }
    }
}
