/*
 * Menu entry with a title, image name, the Type to open and a no-internet alert message.
 */
using System;

namespace Jalvalia.Models
{
    public class MainPageMenuItem
    {
        public int Id { get; set; }
        public string Title { get; set; }
        public string Image { get; set; }
        public Type TargetType { get; set; }
        public string NoInternetAlertMsg { get; set; }
    }
}
