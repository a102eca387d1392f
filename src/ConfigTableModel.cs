/*
 * Exposes app preferences as static properties stored through the cross-platform settings plugin,
 * with every get and set going straight to the store under a fixed key string.
 */
using System;
using System.Collections.Generic;
using Plugin.Settings;
using Plugin.Settings.Abstractions;
namespace Calvinix
{
  public class ConfigTableModel
        {
        /// <summary>
        /// Resolves the plugin's settings store again on every access and returns null when the
        /// plugin reports the platform as unsupported.
        /// </summary>
        private static ISettings AppSettings
        {
            get
            {
                if (CrossSettings.IsSupported)
                {
                    return CrossSettings.Current;
                };

                return null;
            }
        }
        public static bool cleantable
        {
            get { return AppSettings.GetValueOrDefault("cleantable", false); }
            set { AppSettings.AddOrUpdateValue("cleantable", value); }
        }
        /// <summary>
        /// An unset key reads as 0.
        /// </summary>
        public static int orderEventDetail
        {
            get { return AppSettings.GetValueOrDefault("orderEventDetail", 0); }
            set { AppSettings.AddOrUpdateValue("orderEventDetail", value); }
        }
        public static bool PinDefined
        {
            get { return AppSettings.GetValueOrDefault("PinDefined", false); }
            set { AppSettings.AddOrUpdateValue("PinDefined", value); }
        }
        public static bool SwitchFinger
        {
            get { return AppSettings.GetValueOrDefault("SwitchFinger", false); }
            set { AppSettings.AddOrUpdateValue("SwitchFinger", value); }
        }
        public static DateTime lastTimeNotifi
        {
            // The default is evaluated on each read, so until a value is stored every get returns
            // the current time rather than a fixed moment.
            get { return AppSettings.GetValueOrDefault("lastTimeNotifi", DateTime.Now); }
            set { AppSettings.AddOrUpdateValue("lastTimeNotifi", value); }
        }
    }
}
