/*
 * Describes one side-menu entry: its target page, title, detail text, icon file name, text color
 * and badge flag.
 */
using Xamarin.Forms;

namespace Calvinix
{
    public class MenuItem
    {
  		public string MenuTitle { get; set; }
		public string MenuDetail { get; set; }
		public Page Page { get; set; }
        public bool badges { get; set; }
        public string Icon { get; set; }
        public object TargetType { get; internal set; }
        public string color { get; set; }
    }
}
