/*
 * Reads device identifiers. getDeviceIdfa goes through the Unity JNI bridge to the current
 * activity's content resolver and returns Android's Settings.Secure android_id. getDeviceUDID
 * returns Unity's SystemInfo.deviceUniqueIdentifier.
 */
using System.Security.Cryptography;
using UnityEngine;

namespace RenteNor.Utils
{
    public class DeviceUtils
    {
        public DeviceUtils() { }

        //取idfa
        public static string getDeviceIdfa()
        {
            using AndroidJavaClass unityPlayer = new AndroidJavaClass("com.unity3d.player.UnityPlayer");
            using AndroidJavaObject activity = unityPlayer.GetStatic<AndroidJavaObject>("currentActivity");
            using AndroidJavaObject contentResolver = activity.Call<AndroidJavaObject>("getContentResolver");
            using AndroidJavaClass secure = new AndroidJavaClass("android.provider.Settings$Secure");
            // The using declarations dispose each Java proxy when the method returns.
            string android_id = secure.CallStatic<string>("getString", contentResolver, "android_id");
            return android_id;
        }
        //取设备ID
        public static string getDeviceUDID()
        {
            return SystemInfo.deviceUniqueIdentifier;
        }
    }
}
