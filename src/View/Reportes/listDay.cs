/*
 * Holds a day label and a list of EventData entries for it.
 */
using System.Collections.Generic;

namespace Calvinix.View.Reportes
{
    public class listDay
    {
        public string day { get; set; }
        public List<EventData> data { get; set; }
    }
}
