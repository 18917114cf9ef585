// Stand-in for the Android host behind Unity's AndroidJavaClass/AndroidJavaObject bridge. No Java VM
// runs: the stand-in device answers the few Java members the scripts reach (the current activity,
// its content resolver, and Settings.Secure.getString from the device's own settings); any other
// member throws AndroidJavaException, as an unknown Java member would.
using System;
using System.Collections.Generic;
using System.Security.Cryptography;
using System.Text;

namespace UnityEngine
{
    public class AndroidJavaException : Exception
    {
        public AndroidJavaException(string message) : base(message)
        {
        }
    }

    public class AndroidJavaObject : IDisposable
    {
        internal readonly string className;

        internal AndroidJavaObject(string className)
        {
            this.className = className;
        }

        public T Call<T>(string methodName, params object[] args) => Device.Convert<T>(Device.Invoke(this, methodName, args));

        public void Call(string methodName, params object[] args) => Device.Invoke(this, methodName, args);

        // No Java reference is held, so there is none to release.
        public void Dispose()
        {
        }
    }

    public class AndroidJavaClass : AndroidJavaObject
    {
        public AndroidJavaClass(string className) : base(className)
        {
        }

        public T CallStatic<T>(string methodName, params object[] args) => Device.Convert<T>(Device.Invoke(this, methodName, args));

        public void CallStatic(string methodName, params object[] args) => Device.Invoke(this, methodName, args);

        public T GetStatic<T>(string fieldName) => Device.Convert<T>(Device.Invoke(this, fieldName, null));
    }

    internal static class Device
    {
        private static readonly AndroidJavaObject activity = new AndroidJavaObject("com.unity3d.player.UnityPlayerActivity");
        private static readonly AndroidJavaObject resolver = new AndroidJavaObject("android.content.ContentResolver");
        private static Dictionary<string, string> secureSettings;

        // The device's Settings.Secure table; android_id is 16 hex digits tied to this machine.
        private static Dictionary<string, string> SecureSettings()
        {
            if (secureSettings == null)
            {
                byte[] hash = SHA256.HashData(Encoding.UTF8.GetBytes("android_id:" + SystemInfo.deviceUniqueIdentifier));
                secureSettings = new Dictionary<string, string>
                {
                    { "android_id", System.Convert.ToHexString(hash, 0, 8).ToLowerInvariant() }
                };
            }
            return secureSettings;
        }

        internal static object Invoke(AndroidJavaObject target, string member, object[] args)
        {
            switch (target.className + "." + member)
            {
                case "com.unity3d.player.UnityPlayer.currentActivity":
                    return activity;
                case "com.unity3d.player.UnityPlayerActivity.getContentResolver":
                    return resolver;
                case "android.provider.Settings$Secure.getString":
                    if (args == null || args.Length != 2 || args[0] != resolver || !(args[1] is string))
                    {
                        throw new AndroidJavaException("java.lang.NoSuchMethodError: no method getString with these arguments");
                    }
                    string value;
                    return SecureSettings().TryGetValue((string)args[1], out value) ? value : null;
                default:
                    throw new AndroidJavaException("java.lang.NoSuchMethodError: " + target.className + "." + member);
            }
        }

        internal static T Convert<T>(object value) => value == null ? default(T) : (T)value;
    }
}
