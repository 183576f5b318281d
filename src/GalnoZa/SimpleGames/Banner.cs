/*
 * Builds one banner from a channel's JSON object, copying each field as a string; a key that is
 * missing or null gives null.
 */
using System;
using SimpleJson;

namespace GalnoZa.SimpleGames
{
    // One banner of a channel's list
    public class Banner
    {
        public enum ModeType
        {
            Always,
            NotInstalled,
            Installed
        }

        public string Id;
        public ModeType Mode;
        public string Image;
        public string CloseButton;
        public string AndroidPackage;
        public string MarketingApiKeyAndroid;

        public Banner(JsonObject json)
        {
            Id = Read(json, "id");
            // A missing mode means Always. The match ignores case, so "notinstalled" works, and an
            // unknown name makes Enum.Parse throw.
            Mode = (ModeType)Enum.Parse(typeof(ModeType), Read(json, "mode") ?? ModeType.Always.ToString(), true);
            Image = Read(json, "image");
            CloseButton = Read(json, "close_button");
            AndroidPackage = Read(json, "android_package");
            MarketingApiKeyAndroid = Read(json, "marketing_api_key_android");
        }

        static string Read(JsonObject json, string key)
        {
            object value;
            if (json.TryGetValue(key, out value) && value != null)
            {
                // Values that are not strings, such as numbers, come back in their ToString form.
                return value.ToString();
            }
            return null;
        }
    }
}
