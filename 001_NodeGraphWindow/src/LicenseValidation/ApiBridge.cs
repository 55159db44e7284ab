/*
 * ApiBridge is a LicenseProvider whose GetLicense hands every request, under a lock, to a helper
 * that takes many further arguments. It also holds a xorshift random generator: four shared 32-bit
 * state words advanced by every Next* method, so the values drawn depend on the Seed call and on
 * every draw made since. The remaining helpers read assembly metadata, search the loaded
 * assemblies for a matching attribute value, test the Windows platform version, show a message,
 * resolve the entry executable's path, and build a key string from MD5 hashes of up to five
 * values.
 */
using System;
using System.IO;
using System.Reflection;
using System.Security.Cryptography;
using System.ComponentModel;
using System.Text;
using System.Windows.Forms;
using Resources;

namespace LicenseValidation
{
    internal partial class ApiBridge : LicenseProvider
    {
        public override License GetLicense(LicenseContext context, Type type, object instance, bool allowExceptions)
        {
            // Holding LicenseLock means concurrent GetLicense calls run one at a time through the
            // helper.
            lock (LicenseLock)
            {
                return QpbPE65mC(context, type, instance, allowExceptions, false, false, false, "", "", null, false, false, false);
            }
        }

        internal void Seed(int seed)
        {
            // The seed is reinterpreted as unsigned, so -1 becomes 0xFFFFFFFF. The other three
            // words come from fixed values, so the same seed always yields the same sequence.
            stateA = (UInt32)seed;
            stateB = InitialStateA;
            stateC = pNWyn3LWRA;
            stateD = InitialStateC;
        }

        internal int NextInt()
        {
            // This is one xorshift step: the oldest word is mixed by shifts of 11 and 8, the words
            // move down one slot, and the newest word is folded in with a right shift of 19. Every
            // Next* method repeats this step inline.
            UInt32 t = stateA ^ (stateA << 11);
            stateA = stateB;
            stateB = stateC;
            stateC = stateD;
            stateD = stateD ^ (stateD >> 19) ^ (t ^ (t >> 8));

            // Masking to 31 bits gives 0 to 0x7FFFFFFF. Because the all-ones value is redrawn
            // below, int.MaxValue is never returned.
            UInt32 value = stateD & 0x7FFFFFFF;
            if (value == 0x7FFFFFFF)
            {
                return (NextInt());
            }
            return (int)value;
        }

        internal int NextIntBelow(int maxValue)
        {
            // Only a negative bound is rejected. A bound of 0 passes and yields 0, because the
            // product below is multiplied by 0.
            if (maxValue < 0)
            {
                throw new Exception(SettingKeys.vdNylDgQq(12014) + maxValue.ToString() + SettingKeys.vdNylDgQq(12040));
            }

            UInt32 t = stateA ^ (stateA << 11);
            stateA = stateB;
            stateB = stateC;
            stateC = stateD;
            stateD = stateD ^ (stateD >> 19) ^ (t ^ (t >> 8));

            // The 31-bit value is scaled by UnitScale and maxValue, and the cast truncates toward
            // zero.
            return (int)(UnitScale * (Int32.MaxValue & (Int32)(stateD)) * maxValue);
        }
        internal int NextIntInRange(int minValue, int maxValue)
        {
            int value = NextIntInRangeRaw(minValue, maxValue);
            // Any result outside [minValue, maxValue] is replaced by maxValue, so callers always
            // get a value within the inclusive bounds.
            if (value < minValue || value > maxValue)
            {
                return maxValue;
            }
            return value;
        }

        private int NextIntInRangeRaw(int minValue, int maxValue)
        {
            // Equal bounds are allowed: the range is 0 and the result is minValue.
            if (minValue > maxValue)
            {
                throw new Exception(SettingKeys.vdNylDgQq(12092));
            }

            UInt32 t = stateA ^ (stateA << 11);
            stateA = stateB;
            stateB = stateC;
            stateC = stateD;
            stateD = stateD ^ (stateD >> 19) ^ (t ^ (t >> 8));

            // This int subtraction overflows when the span exceeds int.MaxValue. For example, min
            // -2,000,000,000 and max 2,000,000,000 wrap to a negative number, and that selects the
            // first branch.
            int range = maxValue - minValue;
            if (range < 0)
            {
                // For an overflowed span, the difference is taken in Int64 and the full unsigned
                // 32-bit state word is used with HalfUnitScale instead of the 31-bit masked value.
                return minValue + (int)(HalfUnitScale * (stateD) * ((Int64)maxValue - (Int64)minValue));
            }
            else
            {
                return minValue + (int)(UnitScale * (Int32.MaxValue & (Int32)(stateD)) * range);
            }
        }


        internal double NextDouble()
        {
            UInt32 t = stateA ^ (stateA << 11);
            stateA = stateB;
            stateB = stateC;
            stateC = stateD;
            stateD = stateD ^ (stateD >> 19) ^ (t ^ (t >> 8));

            // This uses the same 31-bit value as NextNonNegativeInt, scaled by UnitScale.
            return (UnitScale * (Int32.MaxValue & (Int32)(stateD)));
        }

        internal void NextBytes2(byte[] buffer)
        {
            // The state is copied into locals for the fill and written back at the end, so after
            // the call the generator has advanced by one step per four bytes, rounded up.
            UInt32 a = stateA;
            UInt32 b = stateB;
            UInt32 c = stateC;
            UInt32 d = stateD;

            int index = 0;
            // The bound Length - 3 lets the loop write whole 4-byte words, low byte first, while
            // at least four bytes remain. For a length of 10 it fills indices 0 to 7 and leaves 8
            // and 9 for the tail.
            for (int limit = buffer.Length - 3; index < limit; )
            {
                UInt32 t = a ^ (a << 11);
                a = b;
                b = c;
                c = d;
                d = d ^ (d >> 19) ^ (t ^ (t >> 8));

                buffer[index++] = (byte)d;
                buffer[index++] = (byte)(d >> 8);
                buffer[index++] = (byte)(d >> 16);
                buffer[index++] = (byte)(d >> 24);
            }

            // The tail draws one more word and uses only as many of its low bytes as remain, so 1
            // to 3 bytes are written. An empty buffer skips both loop and tail and leaves the
            // state unchanged.
            if (index < buffer.Length)
            {
                UInt32 t = a ^ (a << 11);
                a = b;
                b = c;
                c = d;
                d = d ^ (d >> 19) ^ (t ^ (t >> 8));

                buffer[index++] = (byte)d;
                if (index < buffer.Length)
                {
                    buffer[index++] = (byte)(d >> 8);
                    if (index < buffer.Length)
                    {
                        buffer[index++] = (byte)(d >> 16);
                        if (index < buffer.Length)
                        {
                            buffer[index] = (byte)(d >> 24);
                        }
                    }
                }
            }

            stateA = a;
            stateB = b;
            stateC = c;
            stateD = d;
        }

        internal UInt32 NextUInt()
        {
            UInt32 t = stateA ^ (stateA << 11);
            stateA = stateB;
            stateB = stateC;
            stateC = stateD;
            stateD = stateD ^ (stateD >> 19) ^ (t ^ (t >> 8));

            // Returns the whole 32-bit word, with no masking.
            return stateD;
        }

        internal int NextNonNegativeInt()
        {
            UInt32 t = stateA ^ (stateA << 11);
            stateA = stateB;
            stateB = stateC;
            stateC = stateD;
            stateD = stateD ^ (stateD >> 19) ^ (t ^ (t >> 8));

            // Unlike NextInt, this can return int.MaxValue, because nothing is redrawn.
            return (int)(Int32.MaxValue & (Int32)(stateD));
        }

        internal bool NextBool()
        {
            // bitMask reaching 1 means every bit of the cached word emmyHOHah7 has been used, so a
            // fresh word is drawn. Otherwise the mask moves right one bit and tests the next bit
            // of the same word.
            if (bitMask == 1)
            {
                UInt32 t = stateA ^ (stateA << 11);
                stateA = stateB;
                stateB = stateC;
                stateC = stateD;
                stateD = stateD ^ (stateD >> 19) ^ (t ^ (t >> 8));
                emmyHOHah7 = stateD;

                bitMask = HighBitMask;
                // Returns true when the tested bit is zero.
                return ((emmyHOHah7 & bitMask) == 0);
            }
            else
            {
                return ((emmyHOHah7 & (bitMask >>= 1)) == 0);
            }
        }

        private void EmptyHook()
        {
        }

        private string ReadAssemblyAttribute(Assembly assembly, Type attributeType)
        {
            // A missing attribute makes the [0] index throw. The catch turns that, and any other
            // failure, into an empty string.
            try
            {
                // Only attributes declared on the assembly itself are read (inherit false), and
                // only the first instance of each is used.
                if (attributeType == typeof(AssemblyCompanyAttribute))
                {
                    AssemblyCompanyAttribute company = (AssemblyCompanyAttribute)assembly.GetCustomAttributes(attributeType, false)[0];
                    return company.Company.ToString();
                }
                else if (attributeType == typeof(AssemblyCopyrightAttribute))
                {
                    AssemblyCopyrightAttribute copyright = (AssemblyCopyrightAttribute)assembly.GetCustomAttributes(attributeType, false)[0];
                    return copyright.Copyright.ToString();
                }
                else if (attributeType == typeof(AssemblyDescriptionAttribute))
                {
                    AssemblyDescriptionAttribute description = (AssemblyDescriptionAttribute)assembly.GetCustomAttributes(attributeType, false)[0];
                    return description.Description.ToString();
                }
                else if (attributeType == typeof(AssemblyProductAttribute))
                {
                    AssemblyProductAttribute product = (AssemblyProductAttribute)assembly.GetCustomAttributes(attributeType, false)[0];
                    return product.Product.ToString();
                }
                else if (attributeType == typeof(AssemblyTitleAttribute))
                {
                    AssemblyTitleAttribute title = (AssemblyTitleAttribute)assembly.GetCustomAttributes(attributeType, false)[0];
                    return title.Title.ToString();
                }
                else if (attributeType == typeof(AssemblyTrademarkAttribute))
                {
                    AssemblyTrademarkAttribute trademark = (AssemblyTrademarkAttribute)assembly.GetCustomAttributes(attributeType, false)[0];
                    return trademark.Trademark.ToString();
                }
                else if (attributeType == typeof(AssemblyVersionAttribute))
                {
                    // The version is read from the assembly name, not from an attribute. Two
                    // substrings are removed from its text before it is returned.
                    Version version = assembly.GetName().Version;
                    return version.ToString().Replace(SettingKeys.vdNylDgQq(12402), "").Replace(SettingKeys.vdNylDgQq(12410), "");
                }
                else if (attributeType == typeof(AssemblyName))
                {
                    // AssemblyName is accepted as a selector and returns the simple name of the
                    // assembly.
                    return (assembly.GetName().Name);
                }
            }
            catch
            {
                return "";
            }

            // Reached when attributeType is none of the handled types.
            return "";
        }

        private bool HasLoadedAssemblyAttribute(Type attributeType, string expected)
        {
            // Every assembly loaded in the current AppDomain is checked, and the method returns
            // true at the first exact, case-sensitive match.
            foreach (Assembly assembly in AppDomain.CurrentDomain.GetAssemblies())
            {
                // This try is inside the loop, so an assembly that lacks the attribute or throws
                // is skipped and the scan continues.
                try
                {
                    if (attributeType == typeof(AssemblyCompanyAttribute))
                    {
                        AssemblyCompanyAttribute company = (AssemblyCompanyAttribute)assembly.GetCustomAttributes(attributeType, false)[0];
                        if (company.Company.ToString() == expected)
                        {
                            return true;
                        }
                    }
                    if (attributeType == typeof(AssemblyCopyrightAttribute))
                    {
                        AssemblyCopyrightAttribute copyright = (AssemblyCopyrightAttribute)assembly.GetCustomAttributes(attributeType, false)[0];
                        if (copyright.Copyright.ToString() == expected)
                        {
                            return true;
                        }
                    }
                    if (attributeType == typeof(AssemblyDescriptionAttribute))
                    {
                        AssemblyDescriptionAttribute description = (AssemblyDescriptionAttribute)assembly.GetCustomAttributes(attributeType, false)[0];
                        if (description.Description.ToString() == expected)
                        {
                            return true;
                        }
                    }
                    if (attributeType == typeof(AssemblyProductAttribute))
                    {
                        AssemblyProductAttribute product = (AssemblyProductAttribute)assembly.GetCustomAttributes(attributeType, false)[0];
                        if (product.Product.ToString() == expected)
                        {
                            return true;
                        }
                    }
                    if (attributeType == typeof(AssemblyTitleAttribute))
                    {
                        AssemblyTitleAttribute title = (AssemblyTitleAttribute)assembly.GetCustomAttributes(attributeType, false)[0];
                        if (title.Title.ToString() == expected)
                        {
                            return true;
                        }
                    }
                    if (attributeType == typeof(AssemblyTrademarkAttribute))
                    {
                        AssemblyTrademarkAttribute trademark = (AssemblyTrademarkAttribute)assembly.GetCustomAttributes(attributeType, false)[0];
                        if (trademark.Trademark.ToString() == expected)
                        {
                            return true;
                        }
                    }
                    if (attributeType == typeof(AssemblyVersionAttribute))
                    {
                        Version version = assembly.GetName().Version;
                        // Both the assembly version text and the expected string have substrings
                        // removed before the comparison.
                        if (version.ToString().Replace(SettingKeys.vdNylDgQq(12416), "").Replace(SettingKeys.vdNylDgQq(12424), "") == expected.Replace(SettingKeys.vdNylDgQq(12430), "").Replace(SettingKeys.vdNylDgQq(12438), ""))
                        {
                            return true;
                        }
                    }
                    if (attributeType == typeof(AssemblyName))
                    {
                        if (assembly.GetName().Name.ToString() == expected)
                        {
                            return true;
                        }
                    }
                }
                catch
                {
                }
            }
            return false;
        }

        internal static bool IsLegacyWindows()
        {
            OperatingSystem os = Environment.OSVersion;
            // The Win32Windows platform counts as a match.
            if (os.Platform == PlatformID.Win32Windows)
            {
                return true;
            }
            else if (os.Platform == PlatformID.Win32NT)
            {
                if (os.Version.Major == 4)
                {
                    return false;
                }
                else if (os.Version.Major == 5)
                {
                    // Under Win32NT, only version 5.1 returns true. Major 4, other 5.x minors, and
                    // all later majors return false.
                    if (os.Version.Minor != 1)
                    {
                        return false;
                    }
                    return true;
                }
            }
            return false;
        }

        internal static void ShowMessage(string message)
        {
            try
            {
                try
                {
                    // The types of this assembly are scanned for one that carries an attribute
                    // with the fixed full type name below.
                    Type[] types = typeof(ApiBridge).Assembly.GetTypes();
                    for (int i = 0; i < types.Length; i++)
                    {
                        object[] attributes = types[i].GetCustomAttributes(false);
                        foreach (object attribute in attributes)
                        {
                            if (attribute.GetType().FullName == "kn2HRUNwc6nmIXqJRh.SbOAKeX8dgP5GmCpce")
                            {
                                // The method is invoked with no target object, so it must be
                                // static on the found type and accept the message as its only
                                // argument.
                                types[i].InvokeMember(SettingKeys.vdNylDgQq(12444), BindingFlags.InvokeMethod, null, null, new object[] { message });
                                return;
                            }
                        }
                    }
                }
                catch { }
                // This is reached when no marked type exists or the reflection call throws. The
                // outer catch means ShowMessage never lets an exception escape.
                MessageBox.Show(message);
            }
            catch
            { }
        }

        private static string GetEntryPath()
        {
            try
            {
                // The result is cached in a static field after the first success. A failure
                // returns an empty string without caching, so a later call tries again.
                if (cachedEntryPath == null)
                {
                    // GetEntryAssembly returns null when the process was started from unmanaged
                    // code. In that case the path of the process executable is read through
                    // GetModuleFileName.
                    Assembly entryAssembly = Assembly.GetEntryAssembly();
                    if (entryAssembly == null)
                    {
                        StringBuilder sb = new StringBuilder(260);
                        // A null module handle asks for the executable of the current process. The
                        // buffer holds up to 260 characters.
                        GetModuleFileName(new ModuleHandleRef(null, IntPtr.Zero), sb, sb.Capacity);
                        cachedEntryPath = Path.GetFullPath(sb.ToString());
                        return cachedEntryPath;
                    }

                    string escapedCodeBase = entryAssembly.EscapedCodeBase;
                    Uri uri = new Uri(escapedCodeBase);
                    // When the code base URI has the expected scheme it is converted to a local
                    // path. Any other scheme keeps the URI text as the path.
                    if (uri.Scheme == SettingKeys.vdNylDgQq(12470))
                    {
                        cachedEntryPath = ToLocalFilePath(escapedCodeBase);
                    }
                    else
                    {
                        cachedEntryPath = uri.ToString();
                    }
                }
                return cachedEntryPath;
            }
            catch { return ""; }
        }

        internal static string ToLocalFilePath(string codeBase)
        {
            Uri uri = new Uri(codeBase);
            // Uri splits text after a '#' into Fragment, so adding it back keeps that part of the
            // name in the returned path.
            return uri.LocalPath + uri.Fragment;
        }

        internal static string ComputeMachineKey(bool useFirst, bool useSecond, bool useThird, bool useFourth, bool useTimeZone, bool useSixth)
        {
            // HashLock serializes key building across threads.
            lock (HashLock)
            {
                string key = "";
                // A new MD5 instance is created on each call and discarded when the call ends.
                MD5 md = new MD5CryptoServiceProvider();
                // The useTimeZone segment always comes first, although its flag is the fifth
                // parameter.
                if (useTimeZone)
                {
                    // Each enabled segment hashes the UTF-16 bytes of one source value and keeps
                    // two bytes of the hash, formatted and followed by a separator string.
                    byte[] hash = md.ComputeHash(Encoding.Unicode.GetBytes(VBrlVgFCT()));
                    key = hash[3].ToString(SettingKeys.vdNylDgQq(12482));
                    key += hash[11].ToString(SettingKeys.vdNylDgQq(12490)) + SettingKeys.vdNylDgQq(12498);
                }
                else
                {
                    // When useTimeZone is false, a fixed starting string takes the place of the
                    // first segment.
                    key = SettingKeys.vdNylDgQq(12504);
                }

                if (useFirst)
                {
                    byte[] hash = md.ComputeHash(Encoding.Unicode.GetBytes(cn()));
                    key += hash[3].ToString(SettingKeys.vdNylDgQq(12518));
                    key += hash[11].ToString(SettingKeys.vdNylDgQq(12526)) + SettingKeys.vdNylDgQq(12534);
                }
                else
                {
                    // A disabled segment hashes the key built so far, using different byte
                    // positions. Its text therefore depends on every earlier segment, and the
                    // segments must stay in this order.
                    byte[] hash = md.ComputeHash(Encoding.Unicode.GetBytes(key));
                    key += hash[6].ToString(SettingKeys.vdNylDgQq(12540));
                    key += hash[7].ToString(SettingKeys.vdNylDgQq(12548)) + SettingKeys.vdNylDgQq(12556);
                }

                if (useSecond)
                {
                    byte[] hash = md.ComputeHash(Encoding.Unicode.GetBytes(co()));
                    key += hash[3].ToString(SettingKeys.vdNylDgQq(12562));
                    key += hash[11].ToString(SettingKeys.vdNylDgQq(12570)) + SettingKeys.vdNylDgQq(12578);
                }
                else
                {
                    byte[] hash = md.ComputeHash(Encoding.Unicode.GetBytes(key));
                    key += hash[15].ToString(SettingKeys.vdNylDgQq(12584));
                    key += hash[7].ToString(SettingKeys.vdNylDgQq(12592)) + SettingKeys.vdNylDgQq(12600);
                }

                if (useThird)
                {
                    byte[] hash = md.ComputeHash(Encoding.Unicode.GetBytes(YxEmsyUZV()));
                    key += hash[3].ToString(SettingKeys.vdNylDgQq(12606));
                    key += hash[11].ToString(SettingKeys.vdNylDgQq(12614)) + SettingKeys.vdNylDgQq(12622);
                }
                else
                {
                    byte[] hash = md.ComputeHash(Encoding.Unicode.GetBytes(key));
                    key += hash[2].ToString(SettingKeys.vdNylDgQq(12628));
                    key += hash[14].ToString(SettingKeys.vdNylDgQq(12636)) + SettingKeys.vdNylDgQq(12644);
                }

                if (useFourth)
                {
                    byte[] hash = md.ComputeHash(Encoding.Unicode.GetBytes(lfnuAGwcw()));
                    key += hash[3].ToString(SettingKeys.vdNylDgQq(12650));
                    key += hash[11].ToString(SettingKeys.vdNylDgQq(12658)) + SettingKeys.vdNylDgQq(12666);
                }
                else
                {
                    byte[] hash = md.ComputeHash(Encoding.Unicode.GetBytes(key));
                    key += hash[1].ToString(SettingKeys.vdNylDgQq(12672));
                    key += hash[9].ToString(SettingKeys.vdNylDgQq(12680)) + SettingKeys.vdNylDgQq(12688);
                }

                // The last segment adds no trailing separator, so the key ends with hash bytes.
                if (useSixth)
                {
                    byte[] hash = md.ComputeHash(Encoding.Unicode.GetBytes(S2gXlnaoH()));
                    key += hash[3].ToString(SettingKeys.vdNylDgQq(12694));
                    key += hash[11].ToString(SettingKeys.vdNylDgQq(12702));
                }
                else
                {
                    byte[] hash = md.ComputeHash(Encoding.Unicode.GetBytes(key));
                    key += hash[6].ToString(SettingKeys.vdNylDgQq(12710));
                    key += hash[8].ToString(SettingKeys.vdNylDgQq(12718));
                }

                return key;
            }
        }
    }
}
