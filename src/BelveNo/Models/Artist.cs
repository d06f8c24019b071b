using System;

namespace BelveNo.Models
{
    public class Artist
    {
        public int ArtistId { get; set; }
        public string Name { get; set; }
        public string Image { get; set; }
        public string ImageCopyright { get; set; }
        public string RealName { get; set; }
        public string Location { get; set; }
        public string Biography { get; set; }
        public DateTime BirthDate { get; set; }
        public DateTime DateCreated { get; set; }
    }
}
