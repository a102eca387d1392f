/*
 * Data holders for one report row: string fields, a TimeSpan, and a LatLngOnOff that carries
 * separate on and off latitude/longitude pairs, all kept as strings.
 */
using System;

namespace Calvinix.View.Reportes
{
    public class listEventClass
    {
        public string Index { get; set; }
        public string Encendido { get; set; }
        public string Apagado { get; set; }
        public string Tiempo { get; set; }
        public string Km { get; set; }
        public LatLngOnOff latlng { get; set; }
        public TimeSpan TimeCount { get; set; }
    }
    public class LatLngOnOff
    {
        public string latOn { get; set; }
        public string lngOn { get; set; }
        public string latOff { get; set; }
        public string lngOff { get; set; }
    }
}
