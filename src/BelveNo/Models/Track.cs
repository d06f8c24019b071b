/*
 * Describes one track on an album, with the album's id and an optional Album object, its position,
 * dates, enable flag and video and sales text.
 */
using System;

namespace BelveNo.Models
{
    public class Track
    {
        public int TrackId { get; set; }
        public string Title { get; set; }
        /// <summary>
        /// Unlike DateCreated, ReleaseDate may be null.
        /// </summary>
        public DateTime? ReleaseDate { get; set; }        
        public DateTime DateCreated { get; set; }
        public DateTime DateModified { get; set; }
        public bool Enabled { get; set; }

        public int AlbumId { get; set; }
        public virtual Album Album { get; set; }
        public int Order { get; set; }
        public string Video { get; set; }
        public string VideoCopyright { get; set; }
        public string SalesHtml { get; set; }
    }
}
