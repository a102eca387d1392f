/*
 * Property bags describing request and response payloads: login results, account device lists,
 * event histories, ACL entries, geozones, key, command and notification replies, and a few display
 * rows. None of the types has behaviour. Nearly every field is a string, so numbers, dates, flags
 * and coordinates are held as text, and any parsing happens in the code that reads them. Many
 * reply types pair an error field with msg or error_msg. The list-carrying types nest: RootObject
 * holds DeviceList items, and Consult_event holds DeviceListEvent items that each hold EventData.
 */
using System;
using System.Collections.Generic;

namespace Calvinix
{
    /// <summary>
    /// Holds an error string alongside account, user, password and token values, all as text.
    /// LoginDataTable in Db_Tables.cs has matching Account, UserID, Pass and Token columns.
    /// </summary>
    public class resultAPI
    {
        public string error { get; set; }
        public string accountID { get; set; }
        public string userID { get; set; }
        public string password { get; set; }
        public string token { get; set; }
    }


    //--------------------------------------------------

    public class DeviceList
    {
        /// <summary>
        /// One device entry inside RootObject.DeviceList. Install and Expires are strings, so
        /// comparing them as dates needs parsing first.
        /// </summary>
        public string Device { get; set; }
        public string Device_desc { get; set; }
        public string NumberDev { get; set; }
        public string TableName { get; set; }
        public string Install { get; set; }
        public string Expires { get; set; }
    }

    /// <summary>
    /// Account-level reply that carries a device list. Error is a separate field beside the data,
    /// so one object can hold both an error and data.
    /// </summary>
    public class RootObject
    {
        public string Error { get; set; }
        public string Account { get; set; }
        public string Account_desc { get; set; }
        public string TimeZone { get; set; }
        /// <summary>
        /// Stays null when the property was never set, so a missing list and an empty list are
        /// different states for a reader.
        /// </summary>
        public List<DeviceList> DeviceList { get; set; }
    }



    //--------------------------------------------------

    public class EventData
    {
        /// <summary>
        /// One recorded event for a device. Position appears both combined in GPSPoint and split
        /// into GPSPoint_lat and GPSPoint_lon. Speed, Heading, Altitude and Odometer are text, not
        /// numbers.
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


        /// <summary>
        /// EngineRPM, RangeBatteryVolts and FuelLevel have no counterpart in EventDetailsModel,
        /// which otherwise mirrors this class field for field.
        /// </summary>
        public string EngineRPM { get; set; }
        public string RangeBatteryVolts { get; set; }
        public string FuelLevel { get; set; }




        /// <summary>
        /// Index is a string as well, so ordering by it as text puts "10" before "9" unless it is
        /// parsed first.
        /// </summary>
        public string Index { get; set; }


    }

    /// <summary>
    /// Same fields as DeviceList plus State and a per-device EventData list; Consult_event holds a
    /// list of these.
    /// </summary>
    public class DeviceListEvent
    {
        public string Device { get; set; }
        public string Device_desc { get; set; }
        public string State { get; set; }
        public string NumberDev { get; set; }
        public string TableName { get; set; }
        public string Install { get; set; }
        public string Expires { get; set; }
        public List<EventData> EventData { get; set; }
    }


    /// <summary>
    /// Event query reply that can carry events in two places: nested under each DeviceListEvent in
    /// DeviceList, or flat in the top-level EventData list. A reader may need to look at both.
    /// </summary>
    public class Consult_event
    {
        public string Account { get; set; }
        public string Account_desc { get; set; }
        public string TimeZone { get; set; }
        public List<DeviceListEvent> DeviceList { get; set; }


        public string Error { get; set; }
        public List<EventData> EventData { get; set; }
    }

    public class TypeDdevice
    {
        /// <summary>
        /// Wraps a single deviceCode string.
        /// </summary>
        public string deviceCode { get; set; }
    }

    //--------------------------------------------------

    public class Acl
    {
        /// <summary>
        /// One access-control entry, an identifier paired with its access level, both as text.
        /// AclUser holds a list of these.
        /// </summary>
        public string aclID { get; set; }
        public string accessLevel { get; set; }
    }

    public class AclUser
    {
        public List<Acl> Acl { get; set; }
    }

    //--------------------------------------------------

    public class Zone
    {
        /// <summary>
        /// radio and zoneType are the only int fields here; every coordinate is a string. The
        /// unsuffixed latitude/longitude pair is the first point and the pairs suffixed 2 to 10 add
        /// nine more, so one zone holds at most ten points. Pairs that are never set stay null.
        /// </summary>
        public int radio { get; set; }
        public int zoneType { get; set; }
        public string latitude { get; set; }
        public string longitude { get; set; }
        public string geozoneID { get; set; }
        public string latitude2 { get; set; }
        public string longitude2 { get; set; }
        public string latitude3 { get; set; }
        public string longitude3 { get; set; }
        public string latitude4 { get; set; }
        public string longitude4 { get; set; }
        public string latitude5 { get; set; }
        public string longitude5 { get; set; }
        public string latitude6 { get; set; }
        public string longitude6 { get; set; }
        public string latitude7 { get; set; }
        public string longitude7 { get; set; }
        public string latitude8 { get; set; }
        public string longitude8 { get; set; }
        public string latitude9 { get; set; }
        public string longitude9 { get; set; }
        public string latitude10 { get; set; }
        public string longitude10 { get; set; }
        public string description { get; set; }
    }


    public class GeoZone
    {
        /// <summary>
        /// Zone list reported together with error and error_msg strings.
        /// </summary>
        public List<Zone> Zone { get; set; }
        public string error { get; set; }
        public string error_msg { get; set; }
    }

    //-----------------------------------------------

    public class setKey
    {
        //Variables para la respuesta del metodo 
        //setKeys
        public bool error { get; set; }
        /// <summary>
        /// The bool error just above differs from the string error fields of the other reply types,
        /// so a true/false test applies here. Estado carries the accompanying state text.
        /// </summary>
        public string Estado { get; set; }
    }

    //-----------------------------------------------

    public class command
    {
        /// <summary>
        /// Reply to sending a command. error, send and error_msg are all plain text.
        /// </summary>
        public string error { get; set; }
        //send var
        public string send { get; set; }
        //error var
        public string error_msg { get; set; }
    }

    //-----------------------------------------------

    public class addkey
    {
        /// <summary>
        /// addkey, delKey, TemporalGeo, stateNotif, setInstaMesaje, tkValue, dZone and
        /// CreateZonaApp all share this same error-plus-msg string shape.
        /// </summary>
        public string error { get; set; }
        public string msg { get; set; }
    }

    //-----------------------------------------------

    public class delKey
    {
        public string error { get; set; }
        public string msg { get; set; }
    }

    //-----------------------------------------------

    public class TemporalGeo
    {
        public string error { get; set; }
        public string msg { get; set; }
    }

    //-----------------------------------------------

    public class Message
    {
        //vehiculo var
        public string vehiculo { get; set; }
        //body var
        public string body { get; set; }
        //phoneNumber var
        public string phoneNumber { get; set; }
        //viewState var
        public string viewState { get; set; }
        //creationTime var
        public string creationTime { get; set; }
        //typeNotify var
        public string typeNotify { get; set; }
        //id
        public string id { get; set; }
    }

    //-----------------------------------------------

    public class notif
    {
        //mensajes var
        public List<Message> message { get; set; }
        /// <summary>
        /// Failure is reported beside the message list as text. Message fields, viewState included,
        /// are strings; RefreshList.addBadges raises a chat count only when its viewState argument
        /// equals "0".
        /// </summary>
        public string error { get; set; }
        public string error_msg { get; set; }
    }

    //-----------------------------------------------

    public class stateNotif
    {
        public string error { get; set; }
        //msg var
        public string msg { get; set; }

    }

    //-----------------------------------------------

    public class numberChange
    {
        //variable de lista de string numbers
        public List<string> number { get; set; }
    }

    //-----------------------------------------------

    public class dataImei
    {
        //variable imei
        public string imei { get; set; }
        //descripcion del imei enviado
        public string description { get; set; }
        //SMS1 var
        public string SMS1 { get; set; }
        //SMS2 var
        public string SMS2 { get; set; }
        //SMS3 var
        public string SMS3 { get; set; }
    }

    //-----------------------------------------------

    public class setInstaMesaje
    {
        public string error { get; set; }
        //msg var
        public string msg { get; set; }
    }

    /// <summary>
    /// Same shape as dataImei, except that the identifier is named uniqueID instead of imei.
    /// vehicleAll wraps a list of these.
    /// </summary>
    public class Datum
    {
        //uniqueID var
        public string uniqueID { get; set; }
        //description var
        public string description { get; set; }
        //SMS1 var
        public string SMS1 { get; set; }
        //SMS2 var
        public string SMS2 { get; set; }
        //SMS3 var
        public string SMS3 { get; set; }
    }

    public class vehicleAll
    {
        //data list
        public List<Datum> data { get; set; }
    }

    //-----------------------------------------------

    public class tkValue
    {
        public string error { get; set; }
        public string msg { get; set; }
    }

    //-----------------------------------------------

    public class dZone
    {
        public string error { get; set; }
        public string msg { get; set; }
    }

    //-----------------------------------------------

    public class CreateZonaApp
    {
        public string error { get; set; }
        public string msg { get; set; }
    }

    //-----------------------------------------------

    public class Group
    {
        /// <summary>
        /// One group name; GetGroupList wraps a list of these.
        /// </summary>
        public string name { get; set; }
    }

    public class GetGroupList
    {
        public List<Group> Group { get; set; }
    }

    //-----------------------------------------------

    public class Tonos
    {
        /// <summary>
        /// Per-device string_tonos text. TonosData pairs a list of these with an error string.
        /// </summary>
        public string deviceID { get; set; }
        public string string_tonos { get; set; }
    }

    public class TonosData
    {
        public string error { get; set; }
        public List<Tonos> Tonos { get; set; }
    }

    //-----------------------------------------------

    public class reset_password
    {
        /// <summary>
        /// Carries only an email address.
        /// </summary>
        public string email { get; set; }
    }

    //-----------------------------------------------

    public class ListAccountData
    {
        /// <summary>
        /// Display row for an account's devices. It is the only type here that holds a
        /// Xamarin.Forms.Color, which ties it to the UI library. typeProcess is an int, unlike the
        /// string fields around it.
        /// </summary>
        public string deviceDesc { get; set; }
        public string deviceID { get; set; }
        public string install { get; set; }
        public string expired { get; set; }
        public string simphoneNumber { get; set; }
        public string Number { get; set; }
        public Xamarin.Forms.Color expiredColor { get; set; }
        public int typeProcess { get; set; }
    }

}
