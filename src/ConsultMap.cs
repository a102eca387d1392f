/*
 * Static strings shared across the app, including current and previous latitude and longitude kept
 * as text.
 */
namespace Calvinix
{
    public class consultMap
    {
		public static string rf { get; set; }
		public static string rt { get; set; }
		public static string lat { get; set; }
		public static string lon { get; set; }
        public static string lastlat { get; set; }
        public static string lastlon { get; set; }

    }
}
