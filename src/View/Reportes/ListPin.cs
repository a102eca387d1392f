/*
 * Plain data holder with five string properties; speeds, times and odometer values are kept as
 * unvalidated text.
 */
using System;

namespace Calvinix.View.Reportes
{
    public class ListPin
    {
        public string Index { get; set; }
        public string StatusCode_desc { get; set; }
        public string odometer { get; set; }
        public string Timestamp_time { get; set; }
        public string Speed { get; set; }

    }
}
