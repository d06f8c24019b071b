/*
 * Holds one lyric quote with flat copies of the ids, names and images of its artist, track and
 * album, next to optional Artist and Track object references. This lets a quote be shown without
 * first loading those related records.
 */
using System;

namespace BelveNo.Models
{
    public class Quote
    {
        public int QuoteId { get; set; }
        public string Text { get; set; }
        public string FormattedText { get; set; }
        public string Explanation { get; set; }
        public bool Explicit { get; set; }

        public Artist Artist { get; set; }
        public int ArtistId { get; set; }        
        public string ArtistName { get; set; }

        public Track Track { get; set; }
        public int TrackId { get; set; }
        public string TrackName { get; set; }

        public int AlbumId { get; set; }        
        public string AlbumName { get; set; }

        /// <summary>
        /// The album artist's id and name are kept apart from ArtistId and ArtistName.
        /// </summary>
        public int AlbumArtistId { get; set; }        
        public string AlbumArtistName { get; set; }
        
        public string ArtistImage { get; set; }
        public string AlbumImage { get; set; }
        public string Video { get; set; }

        public string ArtistImageCopyright { get; set; }
        public string AlbumImageCopyright { get; set; }
        public string VideoCopyright { get; set; }

        /// <summary>
        /// Timestamp is plain text, unlike DateCreated, which is a DateTime.
        /// </summary>
        public string Timestamp { get; set; }
        public string RhymeScheme { get; set; }
        /// <summary>
        /// RhymedWords is a single string rather than a list.
        /// </summary>
        public string RhymedWords { get; set; }

        public string SalesHtml { get; set; }
        public DateTime DateCreated { get; set; }
    }
}
