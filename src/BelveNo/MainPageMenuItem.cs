/*
 * Menu entry data: an id, a title and the page type it targets.
 */
using System;

namespace BelveNo
{
    public class MainPageMenuItem
    {
        public MainPageMenuItem()
        {
            // New items default to MainPageDetail until a caller sets another type.
            TargetType = typeof(MainPageDetail);
        }
        public int Id { get; set; }
        public string Title { get; set; }

        public Type TargetType { get; set; }
    }
}
