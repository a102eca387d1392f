/*
 * Holds event rows for an event-details page in one static, process-wide list. The view model
 * exposes that list directly, so every reader and writer shares the same instance.
 */
using System;

namespace Calvinix
{
    //--------------------------------------------------

    public class EventDetailsModel
    {
        /// <summary>
        /// Mirrors EventData's fields except EngineRPM, RangeBatteryVolts and FuelLevel.
        /// </summary>
        public string Device { get; set; }
        public string StatusCode_desc { get; set; }
        public string Timestamp_date { get; set; }
        public string Timestamp_time { get; set; }
        public string GPSPoint { get; set; }
        public string GPSPoint_lat { get; set; }
        public string GPSPoint_lon { get; set; }
        public string Speed { get; set; }
        public string Heading { get; set; }
        public string Heading_desc { get; set; }
        public string Altitude { get; set; }
        public string Odometer { get; set; }
        public string Address { get; set; }

        public string VehicleBatteryVolts { get; set; }
        public string Index { get; set; }


       
    }
}

namespace Calvinix
{
    /// <summary>
    /// The events that the map loaded for the events page.
    /// </summary>
    public class EventDetails
    {
        public static System.Collections.Generic.List<EventDetailsModel> EDM = new System.Collections.Generic.List<EventDetailsModel>();
    }

    public class EventDetailsViewModel
    {
        /// <summary>
        /// Returns the static list itself, not a copy, so changes made through either name show up
        /// in the other. A plain List raises no collection-change notifications, so bound views do
        /// not see later additions on their own.
        /// </summary>
        public System.Collections.Generic.List<EventDetailsModel> ListEventDetail { get { return EventDetails.EDM; } }
    }
}
