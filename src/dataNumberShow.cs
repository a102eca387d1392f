/*
 * Holds an imei, a description and a number as display strings.
 */
namespace Calvinix
{
    public class dataNumberShow
    {
        public string imei { get; set; }
        public string Descript { get; set; }
        public string Number { get; set; }

    }
}
