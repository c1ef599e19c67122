using System;
using System.Collections.Generic;
using AlleTro.Analytics.DesignPatterns;
using UnityEngine;

namespace AlleTro.Analytics
{
    /// <summary>
    /// Who sends the records: an id kept in PlayerPrefs (the advertising id replaces it when the
    /// device gives a valid one), the device, the build, the location and a sequence number that
    /// grows by one with every record.
    /// </summary>
    public class User : Singleton<User>
    {
        private int sequence;
        private Dictionary<string, string> userInfo = new Dictionary<string, string>();

        public Dictionary<string, string> UserInfo { get { return this.userInfo; } }

        /// <summary>
        /// A first launch has no stored id: one is made and saved, and "Install" is sent.
        /// </summary>
        public void Init()
        {
            string id = PlayerPrefs.GetString(Constants.UserIDPlayerPrefsKey, Constants.EmptyString);
            bool install = string.IsNullOrEmpty(id);
            if (install)
            {
                id = Guid.NewGuid().ToString();
                PlayerPrefs.SetString(Constants.UserIDPlayerPrefsKey, id);
                PlayerPrefs.Save();
            }

            this.sequence = PlayerPrefs.GetInt(Constants.SequencePlayerPrefsKey, 0);

            this.userInfo[Constants.AdvertisingIdentifierKey] = id;
            this.userInfo[Constants.AnalyticsClientVersionKey] = Constants.Version;
            this.userInfo[Constants.DeviceModelKey] = SystemInfo.deviceModel;
            this.userInfo[Constants.OperatingSystemKey] = Constants.AndroidOSValue;
            this.userInfo[Constants.OperatingSystemVersionKey] = SystemInfo.operatingSystem;
            this.userInfo[Constants.BundleIdentifierKey] = Application.identifier;
            this.userInfo[Constants.VersionKey] = Application.version;
            this.userInfo[Constants.CityKey] = Singleton<Location>.Instance.City;
            this.userInfo[Constants.CountryCodeKey] = Singleton<Location>.Instance.CountryCode;
            this.userInfo[Constants.SequenceValue] = this.sequence.ToString();

            Application.RequestAdvertisingIdentifierAsync(onAdvertisingIdentifier);

            if (install)
            {
                Singleton<Analytics>.Instance.SendSystemEvent(Constants.InstallEventValue, Constants.InstallEventValue, id);
            }
        }

        /// <summary>
        /// Called once per record body, so each record carries the next number.
        /// </summary>
        public void CalculateSequenceNumber()
        {
            this.sequence++;
            PlayerPrefs.SetInt(Constants.SequencePlayerPrefsKey, this.sequence);
            this.userInfo[Constants.SequenceValue] = this.sequence.ToString();
        }

        private void onAdvertisingIdentifier(string advertisingId, bool trackingEnabled, string error)
        {
            if (string.IsNullOrEmpty(error) && !string.IsNullOrEmpty(advertisingId) &&
                advertisingId != Constants.InvalidAdverstisingIdentifier)
            {
                this.userInfo[Constants.AdvertisingIdentifierKey] = advertisingId;
            }
        }
    }
}
