/*
 * Extends an artist with its quotes and albums in one object.
 */
using System.Collections.Generic;

namespace BelveNo.Models
{
    public class ArtistViewModel : Artist
    {        
        public List<Quote> Quotes { get; set; }        
        public List<Album> Albums { get; set; }        
    }
}
