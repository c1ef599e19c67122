using System;
using AlleTro.Analytics.DesignPatterns;
using UnityEngine;

namespace AlleTro.Analytics
{
    /// <summary>
    /// The player's city and country code written in every record. They are kept in PlayerPrefs;
    /// until something stores them they read as "unknown".
    /// </summary>
    public class Location : Singleton<Location>
    {
        private string city = Constants.UnknownValue;
        private string countryCode = Constants.UnknownValue;

        public string City { get { return this.city; } }
        public string CountryCode { get { return this.countryCode; } }

        /// <summary>
        /// Reads the stored location, then calls onReady: Analytics starts the other subsystems
        /// there.
        /// </summary>
        public void Init(Action onReady)
        {
            this.city = PlayerPrefs.GetString(Constants.CityPlayerPrefsKey, Constants.UnknownValue);
            this.countryCode = PlayerPrefs.GetString(Constants.CountryCodePlayerPrefsKey, Constants.UnknownValue);

            if (onReady != null)
            {
                onReady();
            }
        }
    }
}
