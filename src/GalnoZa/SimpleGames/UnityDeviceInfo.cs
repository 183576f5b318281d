/*
 * Reads device details through Unity. The first four come from SystemInfo and Application, the
 * Android ones from Java classes through AndroidJavaClass, and the advertising identifier from
 * iOS. Every Android getter goes through CallAndroid, so it returns an empty string, never null or
 * an exception.
 */
using System;
using UnityEngine;

namespace GalnoZa.SimpleGames
{
    // What Unity tells of the device; empty where the platform has none
    public class UnityDeviceInfo
    {
        public string Uid
        {
            get { return SystemInfo.deviceUniqueIdentifier; }
        }

        public string Os
        {
            get { return SystemInfo.operatingSystem; }
        }

        public string Platform
        {
            get { return Application.platform.ToString(); }
        }

        public string Model
        {
            get { return SystemInfo.deviceModel; }
        }

        public string getAndroidId()
        {
            // Calls Settings.Secure.getString with the ContentResolver of the current activity and
            // the "android_id" key.
            return CallAndroid(() => new AndroidJavaClass("android.provider.Settings$Secure").CallStatic<string>("getString", CurrentActivity().Call<AndroidJavaObject>("getContentResolver"), "android_id"));
        }

        public string getAndroidSerial()
        {
            return CallAndroid(() => new AndroidJavaClass("android.os.Build").GetStatic<string>("SERIAL"));
        }

        public string getAndroidDevice()
        {
            return CallAndroid(() => new AndroidJavaClass("android.os.Build").GetStatic<string>("DEVICE"));
        }

        public string getAndroidHardware()
        {
            return CallAndroid(() => new AndroidJavaClass("android.os.Build").GetStatic<string>("HARDWARE"));
        }

        public string getAndroidPackageName()
        {
            return CallAndroid(() => CurrentActivity().Call<string>("getPackageName"));
        }

        // The advertising identifier exists on iOS only
        public string getIDFA()
        {
            if (Application.platform != RuntimePlatform.IPhonePlayer)
            {
                return string.Empty;
            }
            return iPhone.advertisingIdentifier ?? string.Empty;
        }

        static AndroidJavaObject CurrentActivity()
        {
            // The activity is read from Unity's UnityPlayer class on every call, not cached.
            return new AndroidJavaClass("com.unity3d.player.UnityPlayer").GetStatic<AndroidJavaObject>("currentActivity");
        }

        /// <summary>
        /// Returns empty when not on Android, when the Java call gives null, and when it throws.
        /// </summary>
        static string CallAndroid(Func<string> call)
        {
            if (Application.platform != RuntimePlatform.Android)
            {
                return string.Empty;
            }
            try
            {
                return call() ?? string.Empty;
            }
            catch (Exception)
            {
                return string.Empty;
            }
        }
    }
}
