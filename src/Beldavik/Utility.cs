using System;
using System.Text;
using UnityEngine;

namespace Beldavik
{
    /// <summary>
    /// Helpers for the Beldavik namespaces: ids, system information and enum parsing.
    /// </summary>
    public static class Utility
    {
        /// <summary>
        /// A new globally unique id as text.
        /// </summary>
        public static string GetUniqueID()
        {
            return Guid.NewGuid().ToString();
        }

        /// <summary>
        /// One line per property of the device, for the debug console.
        /// </summary>
        public static string PrintSystemInfo()
        {
            StringBuilder info = new StringBuilder();
            info.AppendLine("Operating system: " + SystemInfo.operatingSystem);
            info.AppendLine("Device: " + SystemInfo.deviceModel + " (" + SystemInfo.deviceName + ")");
            info.AppendLine("Processor: " + SystemInfo.processorType + " x" + SystemInfo.processorCount);
            info.AppendLine("Memory: " + SystemInfo.systemMemorySize + " MB");
            info.AppendLine("Graphics: " + SystemInfo.graphicsDeviceName + " (" + SystemInfo.graphicsMemorySize + " MB)");
            info.Append("Version: " + Application.version);
            return info.ToString();
        }

        /// <summary>
        /// The enum value of enumType named by value (case ignored), or null when none is.
        /// </summary>
        public static object ToEnum(string value, Type enumType)
        {
            object result;
            if (value != null && Enum.TryParse(enumType, value.Trim(), true, out result) && Enum.IsDefined(enumType, result))
                return result;
            return null;
        }
    }
}
