// Stand-in for the engine's SystemInfo: answers from this machine (model, OS, a stable id) as a desktop device.
using System;
using System.IO;
using System.Runtime.InteropServices;
using System.Security.Cryptography;
using System.Text;

namespace UnityEngine
{
    public static class SystemInfo
    {
        public static string deviceModel { get; } = Model();
        public static DeviceType deviceType { get { return DeviceType.Desktop; } }
        public static string operatingSystem { get { return RuntimeInformation.OSDescription; } }

        /// <summary>
        /// True for any value the enum defines; Unity asks the graphics device, which may lack a
        /// format.
        /// </summary>
        public static bool SupportsRenderTextureFormat(RenderTextureFormat format)
        {
            return Enum.IsDefined(typeof(RenderTextureFormat), format);
        }

        static string Read(string path)
        {
            try { return File.Exists(path) ? File.ReadAllText(path).Trim() : ""; }
            catch (Exception) { return ""; }
        }

        static string Model()
        {
            string product = Read("/sys/class/dmi/id/product_name"), vendor = Read("/sys/class/dmi/id/sys_vendor");
            if (product == "") return Environment.MachineName;
            return vendor == "" ? product : product + " (" + vendor + ")";
        }

    }

    public enum DeviceType { Unknown, Handheld, Console, Desktop }
}
