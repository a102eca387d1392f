/*
 * Keeps process-wide session state as static properties, such as user and account IDs, token,
 * device and event lists and screen size, plus two lookups over DeviceList.
 */
using System;
using System.Collections.Generic;
using Calvinix;
using Xamarin.Forms;

namespace Calvinix
{
    public class constant
    {
		public static string texto { get; set; }
        public static string Title_Vehicle { get; set; }
		public static bool IsUserLoggdIn { get; set; }
		public static string userID { get; set; }
		public static string accountID { get; set; }
		public static string pass { get; set; }
		public static string token { get; set; }
		public static List<DeviceList> DeviceList { get; set; }
        public static List<EventData> EventDetail { get; set; }

		public static double ScreenHeight { get; set; }
		public static double ScreenWidth { get; set; }
		public static string imei_vehicle { get; set; }        
		public static string idOneSignal { get; set; }
		public static bool mapCharged { get; set; }
		public static string ViewCustom { get; set; }
		public static string id { get; set; }
		public static string mail { get; set; }
		public static bool open_notif { get; set; }
        public static int chatSelect { get; set; }
		public static string Phone_Number { get; set; }
		public static string MessageView { get; set; }
		public static bool isConnect { get; set; }
		public static bool refreshMap { get; set; }
		public static bool ONotifi { get; set; }//verificar que el contador de notificaciones este en 0, para cambiar el color del icono a rojo
		public static bool IsRunning { get; set; }
		public static int StartTime { get; set; }
		public static int FinishTime { get; set; }
		public static int FinalTime { get; set; }
		public static bool PositionVisible { get; set; }
		public static bool notificacionVista { get; set; }
		public static bool initLogin { get; set; }

        /// <summary>
        /// Returns "Avisos Generales" for the hard-coded IMEI without reading DeviceList. Otherwise
        /// it scans all devices and returns the description of the last match, or an empty string
        /// when none matches, so DeviceList must be set before other IMEIs are looked up.
        /// </summary>
        public static string getDeviceDescription(string imei)
        {
			string result = "";
			if (imei.Equals("999999999999999"))
            {
				result = "Avisos Generales";
				return result;
            }
            for (int i = 0; i < DeviceList.Count; i++)
            {
                if (DeviceList[i].Device.Equals(imei))
                {
                    result = DeviceList[i].Device_desc;
                }
            }
            return result;
        }
		/// <summary>
		/// Compares by description, not by device, and returns the index of the last match; with
		/// descriptions [A, B, A], item A gives 2. No match returns 0, the same as a match at index
		/// 0.
		/// </summary>
		public static int getIDdeviceList(DeviceList item)
		{
			int valor = 0;
			for (int i = 0; i < DeviceList.Count; i++)
			{
				if (item.Device_desc == DeviceList[i].Device_desc)
				{
					valor = i;
				}
			}
			return valor;
		}




	}
}
