/*
 * Wraps framework calls (application domain, assemblies, collections, streams, processes, dates
 * and symmetric encryption) in static methods that take and return object and cast to the concrete
 * type inside, so callers can pass untyped values. Each wrapper marked NoInlining stays a separate
 * method that the JIT compiler will not fold into its caller. The nested StringKeys class reads
 * its field names from Resources.SettingKeys once, in its static constructor. LicenseData uses
 * those names to turn its fields into name/value text, encrypt it with Rijndael in CBC mode and
 * Base64-encode it, and Decrypt reverses this. LicenseOptions only holds settings with their
 * defaults, and Encrypt and Decrypt must be given the same key and IV to round-trip.
 */
using System;
using System.Collections;
using System.ComponentModel;
using System.Diagnostics;
using System.IO;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Security.Cryptography;
using System.Text;

namespace LicenseValidation
{
		internal partial class ApiBridge : LicenseProvider
		{
			/// <summary>
			/// The cast throws InvalidCastException if context is not a LicenseContext and
			/// NullReferenceException if it is null; the same pattern holds for every casting
			/// wrapper below.
			/// </summary>
			[MethodImpl (MethodImplOptions.NoInlining)]
			internal static LicenseUsageMode GetUsageMode (object context)
			{
				return ((LicenseContext)context).UsageMode;
			}
			[MethodImpl (MethodImplOptions.NoInlining)]
			internal static object GetCurrentAppDomain ()
			{
				return AppDomain.CurrentDomain;
			}
			[MethodImpl (MethodImplOptions.NoInlining)]
			internal static object GetAppDomainAssemblies (object domain)
			{
				// Returns the Assembly[] as object, so callers must cast it back before indexing
				// it.
				return ((AppDomain)domain).GetAssemblies ();
			}
			[MethodImpl (MethodImplOptions.NoInlining)]
			internal static object GetHashtableEnumerator (object table)
			{
				// The enumerator yields DictionaryEntry items that are read through
				// GetDictionaryKey and GetDictionaryValue; EnumeratorMoveNext must return true
				// before each read, because Key or Value read before the first MoveNext or after
				// it returns false throws InvalidOperationException.
				return ((Hashtable)table).GetEnumerator ();
			}
			[MethodImpl (MethodImplOptions.NoInlining)]
			internal static object GetDictionaryKey (object enumerator)
			{
				return ((IDictionaryEnumerator)enumerator).Key;
			}
			[MethodImpl (MethodImplOptions.NoInlining)]
			internal static object GetDictionaryValue (object enumerator)
			{
				return ((IDictionaryEnumerator)enumerator).Value;
			}
			[MethodImpl (MethodImplOptions.NoInlining)]
			internal static bool EnumeratorMoveNext (object enumerator)
			{
				// Returns false once the enumeration has passed its last item.
				return ((IEnumerator)enumerator).MoveNext ();
			}
			/// <summary>
			/// Fills the whole buffer in place, so the buffer's length decides how many random
			/// bytes are produced.
			/// </summary>
			[MethodImpl (MethodImplOptions.NoInlining)]
			internal static void FillRandomBytes (object random, object buffer)
			{
				((Random)random).NextBytes ((byte[])buffer);
			}
			[MethodImpl (MethodImplOptions.NoInlining)]
			internal static void CopyArray (object source, int sourceIndex, object destination, int destinationIndex, int length)
			{
				// Throws ArgumentException if either range runs past its array; overlapping ranges
				// within the same array are copied correctly.
				Array.Copy ((Array)source, sourceIndex, (Array)destination, destinationIndex, length);
			}
			[MethodImpl (MethodImplOptions.NoInlining)]
			internal static object ToBase64Segment (object bytes, int offset, int length)
			{
				// Encodes only length bytes starting at offset; for example, 3 bytes give 4
				// characters and 4 bytes give 8 characters including padding.
				return Convert.ToBase64String ((byte[])bytes, offset, length);
			}
			[MethodImpl (MethodImplOptions.NoInlining)]
			internal static object GetCallingAssembly ()
			{
				// Because this wrapper is never inlined, the assembly returned is that of the
				// method which called GetCallingAssembly here, not the one holding this class.
				return Assembly.GetCallingAssembly ();
			}
			[MethodImpl (MethodImplOptions.NoInlining)]
			internal static int AddToArrayList (object list, object item)
			{
				// Returns the index the item was stored at, which equals the list's Count before
				// the add.
				return ((ArrayList)list).Add (item);
			}
			[MethodImpl (MethodImplOptions.NoInlining)]
			internal static object GetEntryAssembly ()
			{
				// Can return null, for example when the process was not started from a managed
				// executable.
				return Assembly.GetEntryAssembly ();
			}
			[MethodImpl (MethodImplOptions.NoInlining)]
			internal static object GetExecutingAssembly ()
			{
				// Returns the assembly that contains this code, whoever calls it.
				return Assembly.GetExecutingAssembly ();
			}
			[MethodImpl (MethodImplOptions.NoInlining)]
			internal static object ReplaceText (object text, object oldValue, object newValue)
			{
				// Replaces every occurrence, not only the first.
				return ((string)text).Replace ((string)oldValue, (string)newValue);
			}
			[MethodImpl (MethodImplOptions.NoInlining)]
			internal static object GetArrayListItem (object list, int index)
			{
				// Throws ArgumentOutOfRangeException when index is negative or not less than
				// Count.
				return ((ArrayList)list)[index];
			}
			[MethodImpl (MethodImplOptions.NoInlining)]
			internal static object GetManifestResourceNames2 (object assembly)
			{
				return ((Assembly)assembly).GetManifestResourceNames ();
			}
			[MethodImpl (MethodImplOptions.NoInlining)]
			internal static object ToUpperText (object text)
			{
				// Uses the current culture's casing rules, so results can differ between machines.
				return ((string)text).ToUpper ();
			}
			[MethodImpl (MethodImplOptions.NoInlining)]
			internal static int ReadStream (object stream, object buffer, int offset, int count)
			{
				// May read fewer than count bytes even before the end, and returns 0 only at end
				// of stream, so callers needing exactly count bytes must loop.
				return ((Stream)stream).Read ((byte[])buffer, offset, count);
			}
			[MethodImpl (MethodImplOptions.NoInlining)]
			internal static int GetArrayListCount (object list)
			{
				return ((ArrayList)list).Count;
			}
			[MethodImpl (MethodImplOptions.NoInlining)]
			internal static object GetStoredKey ()
			{
				// Returns the result of GetEntryPath unchanged, typed as object.
				return GetEntryPath ();
			}
			[MethodImpl (MethodImplOptions.NoInlining)]
			internal static object GetAppDomainBaseDirectory (object domain)
			{
				return ((AppDomain)domain).BaseDirectory;
			}
			[MethodImpl (MethodImplOptions.NoInlining)]
			internal static bool DirectoryExists (object path)
			{
				// Returns false rather than throwing for null, empty or inaccessible paths.
				return Directory.Exists ((string)path);
			}
			[MethodImpl (MethodImplOptions.NoInlining)]
			internal static int GetArrayListIndexOf (object list, object item)
			{
				// Returns -1 when no element Equals item.
				return ((ArrayList)list).IndexOf (item);
			}
			[MethodImpl (MethodImplOptions.NoInlining)]
			internal static object GetAppDomainSetupInfo (object domain)
			{
				return ((AppDomain)domain).SetupInformation;
			}
			[MethodImpl (MethodImplOptions.NoInlining)]
			internal static object GetPrivateBinPath (object setup)
			{
				// PrivateBinPath is null when the domain was set up without one.
				return ((AppDomainSetup)setup).PrivateBinPath;
			}
			[MethodImpl (MethodImplOptions.NoInlining)]
			internal static object GetAppDomainData (object domain, object name)
			{
				// Returns null when no data was stored under name.
				return ((AppDomain)domain).GetData ((string)name);
			}
			[MethodImpl (MethodImplOptions.NoInlining)]
			internal static object GetDirectoryFiles (object path, object pattern)
			{
				// Returns full paths; throws DirectoryNotFoundException if path does not exist.
				return Directory.GetFiles ((string)path, (string)pattern);
			}
			[MethodImpl (MethodImplOptions.NoInlining)]
			internal static object GetCurrentProcess ()
			{
				return Process.GetCurrentProcess ();
			}
			[MethodImpl (MethodImplOptions.NoInlining)]
			internal static IntPtr GetMainWindowHandle (object process)
			{
				// IntPtr.Zero when the process has no main window.
				return ((Process)process).MainWindowHandle;
			}
			[MethodImpl (MethodImplOptions.NoInlining)]
			internal static void DisplayMessage (object message)
			{
				ShowMessage ((string)message);
			}
			[MethodImpl (MethodImplOptions.NoInlining)]
			internal static DateTime GetCurrentTime ()
			{
				// Local time, so it moves with the machine's clock and time zone settings.
				return DateTime.Now;
			}
			/// <summary>
			/// Removes every entry; the list's capacity is kept.
			/// </summary>
			[MethodImpl (MethodImplOptions.NoInlining)]
			internal static void ClearSortedList (object list)
			{
				((SortedList)list).Clear ();
			}
			/// <summary>
			/// Keeps keys sorted; a duplicate key throws ArgumentException and a null key throws
			/// ArgumentNullException.
			/// </summary>
			[MethodImpl (MethodImplOptions.NoInlining)]
			internal static void AddToSortedList (object list, object key, object value)
			{
				((SortedList)list).Add (key, value);
			}
			[MethodImpl (MethodImplOptions.NoInlining)]
			internal static object GetProcessName (object process)
			{
				// The name excludes the file extension.
				return ((Process)process).ProcessName;
			}
			[MethodImpl (MethodImplOptions.NoInlining)]
			internal static object GetProcessesByName (object name)
			{
				// Returns an empty array, not null, when no process matches.
				return Process.GetProcessesByName ((string)name);
			}
			[MethodImpl (MethodImplOptions.NoInlining)]
			internal static int GetAbsoluteValue (int value)
			{
				// Math.Abs throws OverflowException for int.MinValue, whose positive value does
				// not fit in an int.
				return Math.Abs (value);
			}
			[MethodImpl (MethodImplOptions.NoInlining)]
			internal static int CompareDates (DateTime first, DateTime second)
			{
				// Negative when first is earlier, zero when equal, positive when later; only ticks
				// are compared, not DateTimeKind.
				return DateTime.Compare (first, second);
			}
			[MethodImpl (MethodImplOptions.NoInlining)]
			internal static bool IsAfterOrEqual (DateTime first, DateTime second)
			{
				// Inclusive: equal times return true.
				return first >= second;
			}
			/// <summary>
			/// Has no NoInlining attribute, so the JIT may replace calls with the constant.
			/// </summary>
			internal static bool AlwaysTrue ()
			{
				return true;
			}
			internal static bool AlwaysFalse ()
			{
				return false;
			}
			/// <summary>
			/// Must be set before CreateEncryptor2 is called, since the transform takes the mode at
			/// creation.
			/// </summary>
			[MethodImpl (MethodImplOptions.NoInlining)]
			internal static void SetCipherMode (object algorithm, CipherMode mode)
			{
				((SymmetricAlgorithm)algorithm).Mode = mode;
			}
			[MethodImpl (MethodImplOptions.NoInlining)]
			internal static object CreateEncryptor2 (object algorithm, object key, object iv)
			{
				// Throws CryptographicException if the key or IV length is not valid for the
				// algorithm.
				return ((SymmetricAlgorithm)algorithm).CreateEncryptor ((byte[])key, (byte[])iv);
			}
			[MethodImpl (MethodImplOptions.NoInlining)]
			internal static object GetUnicodeEncoding ()
			{
				// UTF-16 little-endian, two bytes for each character in the Basic Multilingual
				// Plane.
				return Encoding.Unicode;
			}
			[MethodImpl (MethodImplOptions.NoInlining)]
			internal static object GetEncodedBytes (object encoding, object text)
			{
				return ((Encoding)encoding).GetBytes ((string)text);
			}
			[MethodImpl (MethodImplOptions.NoInlining)]
			internal static void WriteStream (object stream, object buffer, int offset, int count)
			{
				((Stream)stream).Write ((byte[])buffer, offset, count);
			}
			/// <summary>
			/// Writes the last padded block; it must run before ToMemoryArray reads the output, and
			/// a second call throws NotSupportedException.
			/// </summary>
			[MethodImpl (MethodImplOptions.NoInlining)]
			internal static void FlushCryptoStream (object stream)
			{
				((CryptoStream)stream).FlushFinalBlock ();
			}
			[MethodImpl (MethodImplOptions.NoInlining)]
			internal static object ToMemoryArray (object stream)
			{
				// ToArray still works after the stream is closed, so the order of closing and
				// reading does not matter here.
				return ((MemoryStream)stream).ToArray ();
			}
			[MethodImpl (MethodImplOptions.NoInlining)]
			internal static void CloseStream (object stream)
			{
				((Stream)stream).Close ();
			}
			[MethodImpl (MethodImplOptions.NoInlining)]
			internal static object ToBase64String (object bytes)
			{
				return Convert.ToBase64String ((byte[])bytes);
			}
			/// <summary>
			/// Same constant result as AlwaysTrue, also without NoInlining.
			/// </summary>
			internal static bool IsEnabled ()
			{
				return true;
			}
			internal static bool IsDisabled ()
			{
				return false;
			}

			internal partial class StringKeys
			{
				/// <summary>
				/// Each field holds whatever Resources.SettingKeys returns for its number; they are
				/// null until the static constructor has run.
				/// </summary>
				internal static string LookupKey01;
				internal static string LookupKey02;
				internal static string LookupKey03;
				internal static string LookupKey04;
				internal static string LookupKey05;
				internal static string LookupKey06;
				internal static string LookupKey07;
				internal static string LookupKey08;
				internal static string LookupKey09;
				internal static string LookupKey10;
				internal static string LookupKey11;
				internal static string LicenseLevelKey;
				internal static string LookupKey13;
				internal static string LookupKey14;
				internal static string LookupKey15;
				internal static string LookupKey16;
				internal static string LookupKey17;
				internal static string LookupKey18;
				internal static string LookupKey19;
				internal static string LookupKey20;
				internal static string LookupKey21;
				internal static string LookupKey22;
				internal static string LookupKey23;
				internal static string LookupKey24;
				/// <summary>
				/// These eight names label the fields that LicenseData writes in Encrypt and
				/// recognises in Decrypt, so Encrypt and Decrypt must use the same values for the
				/// round trip.
				/// </summary>
				internal static string ProductCodeKey;
				internal static string LicenseTypeKey;
				internal static string QuantityKey;
				internal static string FlagsKey;
				internal static string SerialKey;
				internal static string IssueDateKey;
				internal static string ExpiryDateKey;
				internal static string CustomerKey;
				internal static string LookupKey33;
				internal static string LookupKey34;
				/// <summary>
				/// The runtime runs this once, thread-safely, before the first field access; if any
				/// GetString call throws, later accesses throw TypeInitializationException for the
				/// rest of the process.
				/// </summary>
				static StringKeys ()
				{
					LookupKey01 = Resources.SettingKeys.GetString (13852);
					LookupKey02 = Resources.SettingKeys.GetString (13902);
					LookupKey03 = Resources.SettingKeys.GetString (13918);
					LookupKey04 = Resources.SettingKeys.GetString (13956);
					LookupKey05 = Resources.SettingKeys.GetString (13988);
					LookupKey06 = Resources.SettingKeys.GetString (14026);
					LookupKey07 = Resources.SettingKeys.GetString (14068);
					LookupKey08 = Resources.SettingKeys.GetString (14110);
					LookupKey09 = Resources.SettingKeys.GetString (14148);
					LookupKey10 = Resources.SettingKeys.GetString (14186);
					LookupKey11 = Resources.SettingKeys.GetString (14232);
					LicenseLevelKey = Resources.SettingKeys.GetString (14266);
					LookupKey13 = Resources.SettingKeys.GetString (14328);
					LookupKey14 = Resources.SettingKeys.GetString (14360);
					LookupKey15 = Resources.SettingKeys.GetString (14386);
					LookupKey16 = Resources.SettingKeys.GetString (14416);
					LookupKey17 = Resources.SettingKeys.GetString (14440);
					LookupKey18 = Resources.SettingKeys.GetString (14478);
					LookupKey19 = Resources.SettingKeys.GetString (14510);
					LookupKey20 = Resources.SettingKeys.GetString (14552);
					LookupKey21 = Resources.SettingKeys.GetString (14588);
					LookupKey22 = Resources.SettingKeys.GetString (14626);
					LookupKey23 = Resources.SettingKeys.GetString (14660);
					LookupKey24 = Resources.SettingKeys.GetString (14696);
					ProductCodeKey = Resources.SettingKeys.GetString (14724);
					LicenseTypeKey = Resources.SettingKeys.GetString (14730);
					QuantityKey = Resources.SettingKeys.GetString (14736);
					FlagsKey = Resources.SettingKeys.GetString (14742);
					SerialKey = Resources.SettingKeys.GetString (14748);
					IssueDateKey = Resources.SettingKeys.GetString (14754);
					ExpiryDateKey = Resources.SettingKeys.GetString (14760);
					CustomerKey = Resources.SettingKeys.GetString (14766);
					LookupKey33 = Resources.SettingKeys.GetString (14772);
					LookupKey34 = Resources.SettingKeys.GetString (14780);
				}
			}

			internal partial class LicenseData
			{
				/// <summary>
				/// Both dates hold only a date part; the constructor and ParseDate both build them
				/// at midnight.
				/// </summary>
				internal DateTime IssueDate;
				internal DateTime ExpiryDate;
				internal int ProductCode;
				internal int LicenseLevel;
				internal int Quantity;
				internal ulong SerialNumber;
				internal int Flags;
				internal string CustomerName;
				/// <summary>
				/// Holds the plaintext while Encrypt builds it and then the Base64 ciphertext it
				/// returns.
				/// </summary>
				string serializedPayload;
				/// <summary>
				/// Each date is rebuilt from year, month and day so its time part is midnight, and
				/// Quantity starts at 1 so an unlicensed default still has a usable count.
				/// </summary>
				public LicenseData ()
				{
					IssueDate = new DateTime (System.DateTime.Now.Year, System.DateTime.Now.Month, System.DateTime.Now.Day);
					ExpiryDate = new DateTime (System.DateTime.Now.Year, System.DateTime.Now.Month, System.DateTime.Now.Day);
					Quantity = 1;
					CustomerName = "";
					serializedPayload = "";
				}
				/// <summary>
				/// Base64 decoding and decryption sit outside the try, so malformed Base64
				/// (FormatException) or a wrong key, IV or padding (CryptographicException from
				/// FlushFinalBlock) reach the caller; only failures while reading the fields return
				/// false.
				/// </summary>
				internal bool Decrypt (string data, byte[] key, byte[] iv)
				{
					byte[] cipherBytes = System.Convert.FromBase64String (data);
					RijndaelManaged rijndael = new RijndaelManaged ();
					rijndael.Mode = CipherMode.CBC;
					ICryptoTransform decryptor = rijndael.CreateDecryptor (key, iv);
					MemoryStream memoryStream = new MemoryStream ();
					CryptoStream cryptoStream = new CryptoStream (memoryStream, decryptor, CryptoStreamMode.Write);
					cryptoStream.Write (cipherBytes, 0, cipherBytes.Length);
					cryptoStream.FlushFinalBlock ();
					byte[] plainBytes = memoryStream.ToArray ();
					memoryStream.Close ();
					cryptoStream.Close ();
					// Decodes as UTF-16 to match the Encoding.Unicode bytes that Encrypt produces.
					data = System.Text.Encoding.Unicode.GetString (plainBytes, 0, plainBytes.Length);
					try {
						// Even parts are names and odd parts their values; for A|5|B|7 the loop
						// runs 2 times. With an odd count the last part is skipped (5 parts give 2
						// pairs), unknown names are ignored, a repeated name keeps its last value,
						// and absent names leave the constructor defaults.
						string[] parts = data.Split (new char[]{'|'});
						for (int i = 0; i < parts.Length / 2; i++) {
							if (parts[i * 2] == StringKeys.ProductCodeKey)
								ProductCode = ParseInt (parts[i * 2 + 1]);
							else if (parts[i * 2] == StringKeys.LicenseTypeKey)
								LicenseLevel = ParseInt (parts[i * 2 + 1]);
							else if (parts[i * 2] == StringKeys.QuantityKey)
								Quantity = ParseInt (parts[i * 2 + 1]);
							else if (parts[i * 2] == StringKeys.FlagsKey)
								Flags = ParseInt (parts[i * 2 + 1]);
							else if (parts[i * 2] == StringKeys.SerialKey)
								SerialNumber = ParseUInt64 (parts[i * 2 + 1]);
							else if (parts[i * 2] == StringKeys.IssueDateKey)
								IssueDate = ParseDate (parts[i * 2 + 1]);
							else if (parts[i * 2] == StringKeys.ExpiryDateKey)
								ExpiryDate = ParseDate (parts[i * 2 + 1]);
							else if (parts[i * 2] == StringKeys.CustomerKey)
								CustomerName = parts[i * 2 + 1];
						}
					} catch {
						// Parse errors (FormatException, OverflowException,
						// ArgumentOutOfRangeException from Substring or DateTime) land here, and
						// fields assigned from earlier pairs keep their new values.
						return false;
					}
					return true;
				}
				internal bool MatchesTrueMarker (string value)
				{
					// Ordinal equality, so a null value or one that differs only in case returns
					// false.
					if (value == Resources.SettingKeys.GetString (14786))
						return true;
					return false;
				}
				internal int ParseInt (string value)
				{
					// A null string gives 0, non-numeric text throws FormatException, and values
					// outside the Int32 range throw OverflowException; parsing follows the current
					// culture.
					return System.Convert.ToInt32 (value);
				}
				internal ulong ParseUInt64 (string value)
				{
					// A negative or too-large value throws OverflowException.
					return System.Convert.ToUInt64 (value);
				}
				internal DateTime ParseDate (string value)
				{
					// Expects eight leading digits: characters 0–3 are the year, 4–5 the month and
					// 6–7 the day. Any later characters are ignored, a shorter string throws
					// ArgumentOutOfRangeException, and an impossible month or day throws when the
					// DateTime is built.
					string year = value.Substring (0, 4);
					string month = value.Substring (4, 2);
					string day = value.Substring (6, 2);
					return new DateTime (System.Convert.ToInt32 (year), System.Convert.ToInt32 (month), System.Convert.ToInt32 (day));
				}
				/// <summary>
				/// Writes all eight fields in a fixed order whatever their values, then encrypts
				/// the UTF-16 bytes in CBC mode with the given key and IV and returns Base64 text
				/// that Decrypt accepts with the same key and IV.
				/// </summary>
				internal string Encrypt (byte[] key, byte[] iv)
				{
					// Reset first, otherwise a second call would append fields to the previous
					// call's Base64 result.
					serializedPayload = "";
					AppendField (StringKeys.ProductCodeKey);
					AppendValue (ProductCode);
					AppendField (StringKeys.LicenseTypeKey);
					AppendValue (LicenseLevel);
					AppendField (StringKeys.QuantityKey);
					AppendValue (Quantity);
					AppendField (StringKeys.FlagsKey);
					AppendValue (Flags);
					AppendField (StringKeys.SerialKey);
					AppendValue (SerialNumber);
					AppendField (StringKeys.IssueDateKey);
					AppendValue (IssueDate);
					AppendField (StringKeys.ExpiryDateKey);
					AppendValue (ExpiryDate);
					AppendField (StringKeys.CustomerKey);
					AppendValue (CustomerName);
					byte[] plainBytes = System.Text.Encoding.Unicode.GetBytes (serializedPayload);
					RijndaelManaged rijndael = new RijndaelManaged ();
					rijndael.Mode = CipherMode.CBC;
					ICryptoTransform encryptor = rijndael.CreateEncryptor (key, iv);
					MemoryStream memoryStream = new MemoryStream ();
					CryptoStream cryptoStream = new CryptoStream (memoryStream, encryptor, CryptoStreamMode.Write);
					cryptoStream.Write (plainBytes, 0, plainBytes.Length);
					// Without this the final partial block and its padding would be missing from
					// the MemoryStream.
					cryptoStream.FlushFinalBlock ();
					byte[] cipherBytes = memoryStream.ToArray ();
					memoryStream.Close ();
					cryptoStream.Close ();
					// From here serializedPayload holds ciphertext, so AppendField must not be
					// called again until the next reset.
					serializedPayload = System.Convert.ToBase64String (cipherBytes);
					return serializedPayload;
				}
				/// <summary>
				/// The separator goes only between pairs, so the first field name starts the text
				/// with no leading separator.
				/// </summary>
				internal void AppendField (string name)
				{
					if (serializedPayload.Length > 0)
						serializedPayload += Resources.SettingKeys.GetString (14792);
					serializedPayload += name;
				}
				/// <summary>
				/// Writes the name/value separator and then formats the value by its runtime type;
				/// a null CustomerName, or any other type such as long or bool, fails every test
				/// and reaches the throw.
				/// </summary>
				internal void AppendValue (object value)
				{
					serializedPayload += Resources.SettingKeys.GetString (14798);
					if (value is int) {
						serializedPayload += ((int)value).ToString ();
						return;
					}
					if (value is System.DateTime) {
						// Each part is formatted with a resource format string, and ParseDate
						// reads fixed widths of 4, 2 and 2 digits, so these formats must pad to
						// exactly those widths for dates to round-trip.
						serializedPayload = serializedPayload + ((System.DateTime)value).Year.ToString (Resources.SettingKeys.GetString (14804)) + ((System.DateTime)value).Month.ToString (Resources.SettingKeys.GetString (14812)) + ((System.DateTime)value).Day.ToString (Resources.SettingKeys.GetString (14820));
						return;
					}
					if (value is ulong) {
						serializedPayload += ((ulong)value).ToString ();
						return;
					}
					if (value is string) {
						serializedPayload += value.ToString ();
						return;
					}
					throw new Exception (Resources.SettingKeys.GetString (14828));
				}
			}

			private partial class LicenseOptions
			{
				/// <summary>
				/// Any boolean the constructor does not set, such as CheckLicenseType,
				/// CheckDebugger or CheckEnvironment, keeps the default false, and ValidityDays
				/// stays 0.
				/// </summary>
				internal string Comment;
				internal System.Collections.ArrayList EntryList;
				internal bool CheckExpiry;
				internal bool CheckVersion;
				internal bool CheckLicenseType;
				internal bool CheckLicenseLevel;
				internal bool CheckQuantity;
				internal bool CheckHost;
				internal bool CheckFlags;
				internal bool CheckCustomer;
				internal bool CheckDomain;
				internal bool CheckDebugger;
				internal bool CheckVirtualMachine;
				internal string HostName;
				internal bool CheckMachine;
				internal bool CheckClock;
				internal bool CheckRegistry;
				internal string ProductName;
				internal string ProductCodeTag;
				internal int GraceDays;
				internal int ValidityDays;
				internal bool CheckSignature;
				internal bool CheckCertificate;
				internal int WarningDays;
				internal bool CheckBuild;
				internal DateTime ExpiryCheckDate;
				internal bool CheckOs;
				internal int LaunchLimit;
				internal bool CheckClockSkew;
				internal int CheckInterval;
				internal bool CheckNetwork;
				internal int TimeoutSeconds;
				internal bool CheckFile;
				internal int Level;
				internal bool CheckProcess;
				internal bool CheckUser;
				internal bool CheckLocale;
				internal bool CheckTimeZone;
				internal bool CheckDisk;
				internal bool CheckMemory;
				internal bool CheckCpu;
				internal bool CheckNetAdapter;
				internal bool CheckProxy;
				internal bool CheckTamper;
				internal bool CheckSandbox;
				internal bool CheckHardwareId;
				internal bool CheckIntegrity;
				internal bool CheckEnvironment;
				internal string ProductUrl;
				internal string SupportUrl;
				internal string PurchaseUrl;
				internal string ActivationUrl;
				internal string ContactText;
				internal string DownloadUrl;
				internal string ErrorMessage;
				internal string TitleText;
				internal string Token;
				internal string DefaultMessage;
				/// <summary>
				/// Starts empty; it is a Hashtable, so it can be walked with the enumerator
				/// wrappers above.
				/// </summary>
				internal System.Collections.Hashtable SettingsCache;
				/// <summary>
				/// Sets the defaults: the booleans listed here become true, while text fields come
				/// from Resources.SettingKeys or are empty.
				/// </summary>
				public LicenseOptions()
				{
					Comment = "";
					EntryList = new System.Collections.ArrayList();
					CheckExpiry = true;
					CheckVersion = true;
					CheckHost = true;
					CheckDomain = true;
					HostName = "";
					CheckMachine = true;
					ProductName = Resources.SettingKeys.GetString(14864);
					// Reading StringKeys here runs its static constructor if it has not run yet,
					// so building a LicenseOptions can throw TypeInitializationException.
					ProductCodeTag = StringKeys.LicenseLevelKey;
					GraceDays = 5;
					WarningDays = 31;
					// Unlike LicenseData's midnight dates, this keeps the time of day: exactly one
					// day after the constructor ran.
					ExpiryCheckDate = System.DateTime.Now.AddDays(1.0);
					LaunchLimit = 20;
					CheckInterval = 10;
					TimeoutSeconds = 60;
					Level = 1;
					CheckUser = true;
					CheckLocale = true;
					CheckTimeZone = true;
					CheckDisk = true;
					CheckMemory = true;
					CheckCpu = true;
					CheckNetAdapter = true;
					CheckProxy = true;
					CheckTamper = true;
					CheckSandbox = true;
					CheckHardwareId = true;
					CheckIntegrity = true;
					ProductUrl = Resources.SettingKeys.GetString(14882);
					SupportUrl = Resources.SettingKeys.GetString(15194);
					PurchaseUrl = Resources.SettingKeys.GetString(15416);
					ActivationUrl = Resources.SettingKeys.GetString(15844);
					ContactText = Resources.SettingKeys.GetString(16114);
					DownloadUrl = Resources.SettingKeys.GetString(16288);
					ErrorMessage = Resources.SettingKeys.GetString(16622);
					TitleText = Resources.SettingKeys.GetString(16676);
					Token = "";
					DefaultMessage = Resources.SettingKeys.GetString(16838);
					SettingsCache = new System.Collections.Hashtable();
				}
			}
		}
}
