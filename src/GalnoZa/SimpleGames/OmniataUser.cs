/*
 * Holds a user's gender, country code and birth date; nothing here fills them in or checks them.
 */
using System;

namespace GalnoZa.SimpleGames
{
    public class OmniataUser
    {
        public enum GenderType
        {
            Unknown,
            Male,
            Female
        }

        public GenderType Gender;
        public string CountryCode;
        public DateTime BirthDate;
    }
}
