using System;
using System.ComponentModel;
using System.IO;
using System.Runtime.InteropServices;
using System.Security.Cryptography;
using System.Text;

namespace LicenseValidation
{
    /// <summary>
    /// The members that the other parts of ApiBridge use and that none of them holds. The decision
    /// core, the hidden string table, the key bytes and the RSA arithmetic are not part of this
    /// program, so nothing here can find or verify a licence: every request is refused.
    /// </summary>
    internal partial class ApiBridge : LicenseProvider
    {
        internal static readonly object LicenseLock = new object();
        private static readonly object HashLock = new object();
        private static string cachedEntryPath;

        /// <summary>
        /// The registry key and state file names are hidden strings of the missing core; unset,
        /// a tracker that tries to store its state fails in its own catch.
        /// </summary>
        internal static string RegistryKeyName;
        internal static string StateFileName;

        // The usual xorshift128 start words; Seed replaces only the first.
        private const UInt32 InitialStateA = 362436069;
        private const UInt32 pNWyn3LWRA = 521288629;
        private const UInt32 InitialStateC = 88675123;
        private const UInt32 HighBitMask = 0x80000000;
        // Maps a 31-bit value into [0, 1), and a full 32-bit value with the half scale.
        private const double UnitScale = 1.0 / 2147483648.0;
        private const double HalfUnitScale = 1.0 / 4294967296.0;

        private UInt32 stateA;
        private UInt32 stateB = InitialStateA;
        private UInt32 stateC = pNWyn3LWRA;
        private UInt32 stateD = InitialStateC;
        private UInt32 bitMask = 1;
        private UInt32 emmyHOHah7;

        /// <summary>
        /// No licence location, key or string table is present, so no licence can be granted:
        /// LicenseException where the caller allows exceptions, otherwise null.
        /// </summary>
        private License QpbPE65mC(LicenseContext context, Type type, object instance, bool allowExceptions, bool designTime, bool embedded, bool checkOnly, string licenseKey, string resourceName, object owner, bool useTrial, bool useMachine, bool silent)
        {
            if (allowExceptions)
            {
                throw new LicenseException(type, instance);
            }
            return null;
        }

        // The machine sources of ComputeMachineKey are part of the missing core.
        private static string VBrlVgFCT() { throw new NotSupportedException(); }
        private static string cn() { throw new NotSupportedException(); }
        private static string co() { throw new NotSupportedException(); }
        private static string YxEmsyUZV() { throw new NotSupportedException(); }
        private static string lfnuAGwcw() { throw new NotSupportedException(); }
        private static string S2gXlnaoH() { throw new NotSupportedException(); }

        /// <summary>
        /// Writes the payload as UTF-16 text, as the CommonApplicationData copy is written.
        /// </summary>
        private static void WriteStateFile(string dir, string fileName, string payload)
        {
            File.WriteAllText(Path.Combine(dir, fileName), payload, Encoding.Unicode);
        }

        [DllImport("kernel32.dll", CharSet = CharSet.Auto, EntryPoint = "GetModuleFileName")]
        private static extern int GetModuleFileNameNative(IntPtr module, StringBuilder fileName, int size);

        /// <summary>
        /// The handle is passed on as a plain pointer; a struct holding an object cannot be
        /// marshalled.
        /// </summary>
        private static int GetModuleFileName(ModuleHandleRef module, StringBuilder fileName, int size)
        {
            return GetModuleFileNameNative((IntPtr)module, fileName, size);
        }

        [DllImport("user32.dll")]
        internal static extern bool EnableWindow(IntPtr hWnd, bool enable);

        [DllImport("kernel32.dll")]
        internal static extern bool TerminateProcess(IntPtr process, uint exitCode);

        [DllImport("kernel32.dll", EntryPoint = "GetCurrentProcess")]
        internal static extern IntPtr GetCurrentProcessHandle();

        /// <summary>
        /// Started before an expiry message blocks; when it fires, the process ends.
        /// </summary>
        internal class ShutdownWatcher
        {
            internal static System.Threading.Timer WatchTimer;

            internal void OnTimerTick(object timerState)
            {
                Environment.Exit(1);
            }
        }

        private partial class DateTrialChecker
        {
            private LicenseData state;
            private LicenseOptions config;
            private Type assemblyType;
            private byte[] keyBytes = new byte[0];
            private byte[] ivBytes = new byte[0];
            internal int RunCount;
            private int RunLimit;
            private ElapsedDayTracker DayTracker;
            private System.Threading.Timer CheckTimer;
        }

        internal partial class StringKeys
        {
            internal static string ElapsedDaysKey;
            internal static string MaxLaunchesKey;
            internal static string RemainingLaunchesKey;
        }

        internal partial class LicenseData
        {
            internal int ElapsedDays;
        }

        /// <summary>
        /// One part of an RSA key as read from its XML element.
        /// </summary>
        internal class RsaXmlField
        {
            internal byte[] Bytes;
        }

        internal partial class XmlRsaKey
        {
            // The RSA arithmetic is not part of this program.
            public override RSAParameters ExportParameters(bool includePrivateParameters)
            {
                throw new CryptographicException();
            }

            public override void ImportParameters(RSAParameters parameters)
            {
                throw new CryptographicException();
            }

            /// <summary>
            /// Reads the element's Base64 text into the field when the element is the expected one.
            /// </summary>
            private bool ReadKeyElement(System.Xml.XmlTextReader reader, string elementName, string expectedName, ref RsaXmlField field)
            {
                if (elementName != expectedName)
                {
                    return false;
                }
                field = new RsaXmlField();
                field.Bytes = Convert.FromBase64String(reader.ReadElementString());
                return true;
            }
        }
    }
}
