// Stand-in for Unity's UnityEngine.SystemInfo: what this machine is.
using System;
using System.Runtime.InteropServices;

namespace UnityEngine
{
    public static class SystemInfo
    {
        /// <summary>This machine has no gyroscope.</summary>
        public static bool supportsGyroscope => false;

        public static string deviceModel => RuntimeInformation.OSArchitecture + " " + Environment.MachineName;

        public static string operatingSystem => RuntimeInformation.OSDescription;
    }
}
