// Stand-in of the outside licence library DMLicenseCore. The parser ALWAYS REFUSES: whatever the input, it returns
// a blank instance of the asked type (no tier flag set), status UNDEFINED and a message. No key, no certificate,
// no verification code exists here. HardwareInfo derives a machine id from this machine's own identifiers.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net.NetworkInformation;
using System.Security.Cryptography;
using System.Text;

namespace DMLicenseCore
{
    /// <summary>
    /// Licence states: the union of the names the plug-in's files use (several generations of the library).
    /// (LicenseStatus)0 is UNDEFINED. The stand-in parser only ever reports UNDEFINED.
    /// </summary>
    public enum LicenseStatus
    {
        UNDEFINED = 0,
        FULL, DEMO, SCULPT, TRACE, CUP,
        Trial, Standard, Demo,
        Commercial, Education,
        limited, none, exported,
    }

    public static class LicenseHandler
    {
        /// <summary>
        /// ALWAYS REFUSES. Returns a new, blank instance of <paramref name="licenseObjType"/> (none of its tier flags
        /// set), <paramref name="status"/> = UNDEFINED and a message saying why; the text and certificate are not used
        /// to accept anything.
        /// </summary>
        public static object ParseLicenseFromBASE64String(Type licenseObjType, string licenseBase64Text, byte[] certificatePublicKey, out LicenseStatus status, out string message)
        {
            if (licenseObjType == null) throw new ArgumentNullException(nameof(licenseObjType));
            status = LicenseStatus.UNDEFINED;
            message = string.Format("License refused: this build has no licence verification and accepts no licence " +
                "({0} characters of licence text, {1} bytes of certificate given).",
                licenseBase64Text?.Length ?? 0, certificatePublicKey?.Length ?? 0);
            return Activator.CreateInstance(licenseObjType, true);
        }
    }

    public static class HardwareInfo
    {
        /// <summary>
        /// A machine id: SHA-256 over the given name, the machine-id file, the host name and the MAC addresses of the
        /// network interfaces (Linux has no WMI), shown as eight groups of four hex digits.
        /// </summary>
        public static string GenerateUID(string appName)
        {
            var parts = new List<string> { appName ?? "" };
            foreach (var f in new[] { "/etc/machine-id", "/var/lib/dbus/machine-id" })
                if (File.Exists(f)) { parts.Add(File.ReadAllText(f).Trim()); break; }
            parts.Add(Environment.MachineName);
            try
            {
                parts.AddRange(NetworkInterface.GetAllNetworkInterfaces()
                    .Where(n => n.NetworkInterfaceType != NetworkInterfaceType.Loopback)
                    .Select(n => n.GetPhysicalAddress().ToString())
                    .Where(m => m.Length > 0 && m.Any(c => c != '0')).Distinct().OrderBy(m => m, StringComparer.Ordinal));
            }
            catch (NetworkInformationException) { } // no interface list: the other identifiers remain
            byte[] hash;
            using (var sha = SHA256.Create()) hash = sha.ComputeHash(Encoding.UTF8.GetBytes(string.Join("|", parts)));
            return string.Join("-", Enumerable.Range(0, 8).Select(i => hash[2 * i].ToString("X2") + hash[2 * i + 1].ToString("X2")));
        }
    }
}
