using System.Collections.Generic;
using UnityEngine;

namespace RenteNor.Utils
{
    public class DeviceInfo
    {
        public static readonly DeviceInfo Instance = new DeviceInfo();

        /// <summary>
        /// The parameters every tracked event carries: the device's ids and the app version.
        /// </summary>
        public Dictionary<string, string> GetBaseParameters()
        {
            return new Dictionary<string, string>()
            {
                { "udid", DeviceUtils.getDeviceUDID() },
                { "idfa", DeviceUtils.getDeviceIdfa() },
                { "version", Application.version }
            };
        }
    }
}
