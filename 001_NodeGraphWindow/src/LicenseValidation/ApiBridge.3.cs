/*
 * Enforces trial limits from timer callbacks. The date checker, the elapsed-day tracker and the
 * launch counter each lock ApiBridge.LicenseLock and update the shared LicenseData. Each then
 * writes that data, encrypted, to three places: a registry key, a state file beside the assembly
 * and a file under CommonApplicationData. Once a limit is reached, a checker marks the host
 * session Expired, detaches the plugin or application, stops its own timer and may show a
 * templated message, disable the main window and end the process. The file also holds a
 * handle-pair struct, a LicenseManager hook, a simple License and an RSA key that loads its
 * parameters from XML.
 */
namespace LicenseValidation
{
 using System.Security.Cryptography;
 using System.ComponentModel;
 using System;
 using System.IO;
 using System.Text;

 internal partial class ApiBridge : LicenseProvider
 {


  private partial class DateTrialChecker
  {
   /// <summary>
   /// The timerState argument is not read. IssueDate only moves forward, so it keeps the latest
   /// time seen. If the clock goes back (IssueDate at day 10, clock now at day 5), the compare
   /// below is negative and nothing is rewritten. IssueDate stays at day 10, so the expiry test
   /// still uses the later value.
   /// </summary>
   internal void CheckTrialExpiry(object timerState)
   {
    string rootPath, subKeyPath;
    Microsoft.Win32.RegistryKey hive, key;
    System.IO.FileStream stream;
    byte[] data;
    string message;

    // All three checkers share this lock, so their counters and writes never overlap, even when
    // their timers fire at once.
    lock (ApiBridge.LicenseLock)
    {
     if (System.DateTime.Compare(System.DateTime.Now, state.IssueDate) >= 0)
     {
      state.IssueDate = System.DateTime.Now;
      try
      {
       // The same registry path is used by all three persistence blocks below, told apart by the
       // numbered setting suffix.
       rootPath = ApiBridge.StringKeys.LookupKey01;
       subKeyPath = ApiBridge.RegistryKeyName + Resources.SettingKeys.GetString(19562);
       hive = Microsoft.Win32.Registry.CurrentUser;
       // Legacy Windows versions keep the state under LocalMachine instead of CurrentUser; the
       // hive is chosen again before each open.
       if (ApiBridge.IsLegacyWindows()) hive = Microsoft.Win32.Registry.LocalMachine;
       // The read-only open only checks whether the key exists. A missing key is created, and the
       // key is then opened again with write access.
       key = hive.OpenSubKey(rootPath + subKeyPath, false);
       if (key == null)
       {
        hive = Microsoft.Win32.Registry.CurrentUser;
        if (ApiBridge.IsLegacyWindows()) hive = Microsoft.Win32.Registry.LocalMachine;
        key = hive.CreateSubKey(rootPath + subKeyPath);
       }

       hive = Microsoft.Win32.Registry.CurrentUser;
       if (ApiBridge.IsLegacyWindows()) hive = Microsoft.Win32.Registry.LocalMachine;
       key = hive.OpenSubKey(rootPath + subKeyPath, true);
       if (key != null)
       {
        // The whole state is encrypted again for each store, so all three copies hold the same
        // snapshot.
        key.SetValue(Resources.SettingKeys.GetString(19568), state.Encrypt(keyBytes, ivBytes));
        key.Close();
       }
      }
      catch
      {
      }

      try
      {
       // The assembly path is checked for being non-empty and for existing on disk, so no file is
       // written when the assembly has no file location. The file goes into that path's directory.
       if (Resources.SettingKeys.GetAssemblyPath(assemblyType.Assembly).ToString().Length > 0 && System.IO.File.Exists(Resources.SettingKeys.GetAssemblyPath(assemblyType.Assembly).ToString())) ApiBridge.WriteStateFile(System.IO.Path.GetDirectoryName(Resources.SettingKeys.GetAssemblyPath(assemblyType.Assembly).ToString()), ApiBridge.StateFileName, state.Encrypt(keyBytes, ivBytes));
      }
      catch
      {
      }

      try
      {
       // The path is built by plain string concatenation, so LookupKey03 must supply the
       // separators. FileMode.Create truncates any earlier file before the UTF-16 bytes of the
       // encrypted string are written.
       stream = new System.IO.FileStream(System.Environment.GetFolderPath(System.Environment.SpecialFolder.CommonApplicationData) + ApiBridge.StringKeys.LookupKey03 + ApiBridge.StateFileName, System.IO.FileMode.Create, System.IO.FileAccess.ReadWrite);
       data = System.Text.Encoding.Unicode.GetBytes(state.Encrypt(keyBytes, ivBytes));
       stream.Write(data, 0, data.Length);
       stream.Close();
      }
      catch
      {
      }
     }

     // Each write above has its own empty catch, so a failed store does not skip the others or
     // this expiry test.
     if (state.IssueDate >= config.ExpiryCheckDate)
     {
      // This also bumps the elapsed-day tracker's DayCount, so an expiry seen here counts toward
      // that tracker too.
      DayTracker.DayCount++;
      RunCount++;
      // && binds tighter than ||. With CheckUser off, the first expired tick (RunCount 1)
      // triggers. With CheckUser on and RunLimit 3, only the tick on which RunCount equals exactly
      // 3 triggers.
      if (config.CheckUser && RunLimit == RunCount || !config.CheckUser && RunCount > 0)
      {
       try
       {
        // The session is marked Expired before detaching, and only the detach call that matches
        // the host mode runs.
        HostEnvironment.Session.GetCurrent().SetStatus(HostOption.Status.Expired);
        if (HostEnvironment.Session.GetCurrent().GetMode() == HostMode.Kind.Plugin) HostEnvironment.Session.GetCurrent().DetachPlugin(HostEnvironment.Session.GetCurrent().GetHandle());
        if (HostEnvironment.Session.GetCurrent().GetMode() == HostMode.Kind.Application) HostEnvironment.Session.GetCurrent().DetachApplication(HostEnvironment.Session.GetCurrent().GetHandle());
        // Disposing the timer stops further ticks of this check.
        CheckTimer.Dispose();
        if (config.CheckNetAdapter)
        {
         message = config.SupportUrl;
         // Both placeholders are filled with DateTime.ToString, so the text follows the current
         // culture's format.
         message = message.Replace(ApiBridge.StringKeys.LookupKey17, config.ExpiryCheckDate.ToString());
         message = message.Replace(ApiBridge.StringKeys.LookupKey18, System.DateTime.Now.ToString());
         if (config.CheckDisk)
         {
          // The shutdown watcher first fires after 90 s and then every 30 s. It is set up before
          // the main window is disabled and before ShowMessage is called.
          ApiBridge.ShutdownWatcher.WatchTimer = new System.Threading.Timer(new System.Threading.TimerCallback(new ApiBridge.ShutdownWatcher().OnTimerTick), null, 90000, 30000);
          try
          {
           ApiBridge.EnableWindow(System.Diagnostics.Process.GetCurrentProcess().MainWindowHandle, false);
          }
          catch
          {
          }
         }
         ApiBridge.ShowMessage(message);
        }

        if (config.CheckDisk)
        {
         try
         {
          // Exit code 1. The return is reached only if the termination call throws or comes back.
          ApiBridge.TerminateProcess(ApiBridge.GetCurrentProcessHandle(), 1);
         }
         catch
         {
         }

         return;
        }
       }
       catch
       {
       }
      }
     }
    }
   }
  }


  /// <summary>
  /// Tracks calendar days used in the trial. Its counters are also incremented by the date checker,
  /// and it in turn increments that checker's RunCount.
  /// </summary>
  private class ElapsedDayTracker
  {
   internal System.Threading.Timer CheckTimer;


   private LicenseOptions options;


   private LicenseData state;



   internal int MaxDays;


   internal int DayCount;


   internal DateTrialChecker LaunchTracker;


   private System.Type assemblyType;


   /// <summary>
   /// These start as empty arrays and are replaced by the constructor arguments; they are passed to
   /// state.Encrypt on every write.
   /// </summary>
   private byte[] keyBytes = new byte[0];


   private byte[] ivBytes = new byte[0];


   public ElapsedDayTracker(LicenseOptions options, LicenseData state, System.Type assemblyType, byte[] keyBytes, byte[] ivBytes)
   {
    this.options = options;
    this.state = state;
    this.assemblyType = assemblyType;
    this.keyBytes = keyBytes;
    this.ivBytes = ivBytes;
   }


   /// <summary>
   /// ExpiryDate serves as the last day stamp seen. Whole days between it and now are added to
   /// ElapsedDays, and the stamp is then reset to today's midnight.
   /// </summary>
   internal void TrackElapsedDays(object timerState)
   {
    int previousDays;
    System.DateTime today;
    string rootPath, subKeyPath;
    Microsoft.Win32.RegistryKey hive, key;
    System.IO.FileStream stream;
    byte[] data;
    int remainingDays;
    string message;

    lock (ApiBridge.LicenseLock)
    {
     previousDays = state.ElapsedDays;
     // previousDays equals ElapsedDays here, so this is true only when the day difference is
     // non-zero. Example: stamp at day 0 midnight, now day 2 at 15:00: Days is 2, so ElapsedDays
     // grows by 2 and the stamp becomes day 2. Math.Abs means a clock moved back 3 days also adds
     // 3.
     if (previousDays != state.ElapsedDays + System.Math.Abs(System.DateTime.Now.Subtract(state.ExpiryDate).Days))
     {
      state.ElapsedDays += System.Math.Abs(System.DateTime.Now.Subtract(state.ExpiryDate).Days);
      // The time of day is dropped so the next difference counts whole calendar days from
      // midnight.
      today = new System.DateTime(System.DateTime.Now.Year, System.DateTime.Now.Month, System.DateTime.Now.Day);
      state.ExpiryDate = today;
      // The new total is reported to the host session before it is written.
      HostEnvironment.Session.GetCurrent().SetElapsedDays(state.ElapsedDays);
      try
      {
       rootPath = ApiBridge.StringKeys.LookupKey01;
       subKeyPath = ApiBridge.RegistryKeyName + Resources.SettingKeys.GetString(19574);
       hive = Microsoft.Win32.Registry.CurrentUser;
       if (ApiBridge.IsLegacyWindows()) hive = Microsoft.Win32.Registry.LocalMachine;
       key = hive.OpenSubKey(rootPath + subKeyPath, false);
       if (key == null)
       {
        hive = Microsoft.Win32.Registry.CurrentUser;
        if (ApiBridge.IsLegacyWindows()) hive = Microsoft.Win32.Registry.LocalMachine;
        key = hive.CreateSubKey(rootPath + subKeyPath);
       }

       hive = Microsoft.Win32.Registry.CurrentUser;
       if (ApiBridge.IsLegacyWindows()) hive = Microsoft.Win32.Registry.LocalMachine;
       key = hive.OpenSubKey(rootPath + subKeyPath, true);
       if (key != null)
       {
        key.SetValue(Resources.SettingKeys.GetString(19580), state.Encrypt(keyBytes, ivBytes));
        key.Close();
       }
      }
      catch
      {
      }

      try
      {
       if (Resources.SettingKeys.GetAssemblyPath(assemblyType.Assembly).ToString().Length > 0 && System.IO.File.Exists(Resources.SettingKeys.GetAssemblyPath(assemblyType.Assembly).ToString())) ApiBridge.WriteStateFile(System.IO.Path.GetDirectoryName(Resources.SettingKeys.GetAssemblyPath(assemblyType.Assembly).ToString()), ApiBridge.StateFileName, state.Encrypt(keyBytes, ivBytes));
      }
      catch
      {
      }

      try
      {
       stream = new System.IO.FileStream(System.Environment.GetFolderPath(System.Environment.SpecialFolder.CommonApplicationData) + ApiBridge.StringKeys.LookupKey03 + ApiBridge.StateFileName, System.IO.FileMode.Create, System.IO.FileAccess.ReadWrite);
       data = System.Text.Encoding.Unicode.GetBytes(state.Encrypt(keyBytes, ivBytes));
       stream.Write(data, 0, data.Length);
       stream.Close();
      }
      catch
      {
      }
     }

     // The limit is passed only once ElapsedDays is strictly greater than WarningDays.
     if (state.ElapsedDays > options.WarningDays)
     {
      LaunchTracker.RunCount++;
      DayCount++;
      // Same grouping as in the date checker: with CheckUser on, it triggers only when DayCount
      // equals MaxDays exactly.
      if (options.CheckUser && MaxDays == DayCount || !options.CheckUser && DayCount > 0)
      {
       try
       {
        HostEnvironment.Session.GetCurrent().SetStatus(HostOption.Status.Expired);
        if (HostEnvironment.Session.GetCurrent().GetMode() == HostMode.Kind.Plugin) HostEnvironment.Session.GetCurrent().DetachPlugin(HostEnvironment.Session.GetCurrent().GetHandle());
        if (HostEnvironment.Session.GetCurrent().GetMode() == HostMode.Kind.Application) HostEnvironment.Session.GetCurrent().DetachApplication(HostEnvironment.Session.GetCurrent().GetHandle());
        CheckTimer.Dispose();
        if (options.CheckCpu)
        {
         // Example: WarningDays 30 and ElapsedDays 31 give -1, which is clamped to 0 for the
         // message.
         remainingDays = options.WarningDays - state.ElapsedDays;
         if (remainingDays < 0) remainingDays = 0;
         // ProductUrl is used as a message template with three placeholders: elapsed days, the day
         // limit and the days remaining.
         message = options.ProductUrl;
         message = message.Replace(ApiBridge.StringKeys.ElapsedDaysKey, state.ElapsedDays.ToString());
         message = message.Replace(ApiBridge.StringKeys.LookupKey16, options.WarningDays.ToString());
         message = message.Replace(ApiBridge.StringKeys.LookupKey14, remainingDays.ToString());
         if (options.CheckDisk)
         {
          ApiBridge.ShutdownWatcher.WatchTimer = new System.Threading.Timer(new System.Threading.TimerCallback(new ApiBridge.ShutdownWatcher().OnTimerTick), null, 90000, 30000);
          try
          {
           ApiBridge.EnableWindow(System.Diagnostics.Process.GetCurrentProcess().MainWindowHandle, false);
          }
          catch
          {
          }
         }
         ApiBridge.ShowMessage(message);
        }

        if (options.CheckDisk)
        {
         try
         {
          ApiBridge.TerminateProcess(ApiBridge.GetCurrentProcessHandle(), 1);
         }
         catch
         {
         }

         return;
        }
       }
       catch
       {
       }
      }
     }
    }
   }
  }


  /// <summary>
  /// Counts timer ticks as launches. Unlike the other two checkers, it touches no counters of the
  /// other trackers.
  /// </summary>
  private class LaunchCounter
  {

   internal System.Threading.Timer CheckTimer;


   private LicenseOptions options;


   private LicenseData state;


   private System.Type assemblyType;


   private byte[] keyBytes = new byte[0];


   private byte[] ivBytes = new byte[0];


   public LaunchCounter(LicenseOptions options, LicenseData state, System.Type assemblyType, byte[] keyBytes, byte[] ivBytes)
   {
    this.options = options;
    this.state = state;
    this.assemblyType = assemblyType;
    this.keyBytes = keyBytes;
    this.ivBytes = ivBytes;
   }


   /// <summary>
   /// LicenseLevel is incremented and written on every tick, with no condition, before the limit is
   /// checked.
   /// </summary>
   internal void CountLaunches(object timerState)
   {
    string rootPath, subKeyPath;
    Microsoft.Win32.RegistryKey hive, key;
    System.IO.FileStream stream;
    byte[] data;
    int remainingLaunches;
    string message;

    lock (ApiBridge.LicenseLock)
    {
     state.LicenseLevel++;
     // The host session gets the new count before it is written.
     HostEnvironment.Session.GetCurrent().SetLaunchCount(state.LicenseLevel);
     try
     {
      rootPath = ApiBridge.StringKeys.LookupKey01;
      subKeyPath = ApiBridge.RegistryKeyName + Resources.SettingKeys.GetString(19586);
      hive = Microsoft.Win32.Registry.CurrentUser;
      if (ApiBridge.IsLegacyWindows()) hive = Microsoft.Win32.Registry.LocalMachine;
      key = hive.OpenSubKey(rootPath + subKeyPath, false);
      if (key == null)
      {
       hive = Microsoft.Win32.Registry.CurrentUser;
       if (ApiBridge.IsLegacyWindows()) hive = Microsoft.Win32.Registry.LocalMachine;
       key = hive.CreateSubKey(rootPath + subKeyPath);
      }

      hive = Microsoft.Win32.Registry.CurrentUser;
      if (ApiBridge.IsLegacyWindows()) hive = Microsoft.Win32.Registry.LocalMachine;
      key = hive.OpenSubKey(rootPath + subKeyPath, true);
      if (key != null)
      {
       key.SetValue(Resources.SettingKeys.GetString(19592), state.Encrypt(keyBytes, ivBytes));
       key.Close();
      }
     }
     catch
     {
     }

     try
     {
      if (Resources.SettingKeys.GetAssemblyPath(assemblyType.Assembly).ToString().Length > 0 && System.IO.File.Exists(Resources.SettingKeys.GetAssemblyPath(assemblyType.Assembly).ToString())) ApiBridge.WriteStateFile(System.IO.Path.GetDirectoryName(Resources.SettingKeys.GetAssemblyPath(assemblyType.Assembly).ToString()), ApiBridge.StateFileName, state.Encrypt(keyBytes, ivBytes));
     }
     catch
     {
     }

     try
     {
      stream = new System.IO.FileStream(System.Environment.GetFolderPath(System.Environment.SpecialFolder.CommonApplicationData) + ApiBridge.StringKeys.LookupKey03 + ApiBridge.StateFileName, System.IO.FileMode.Create, System.IO.FileAccess.ReadWrite);
      data = System.Text.Encoding.Unicode.GetBytes(state.Encrypt(keyBytes, ivBytes));
      stream.Write(data, 0, data.Length);
      stream.Close();
     }
     catch
     {
     }

     // TimeoutSeconds serves as the launch limit here. With a limit of 5, the fifth tick triggers.
     if (state.LicenseLevel >= options.TimeoutSeconds)
     {
      HostEnvironment.Session.GetCurrent().SetStatus(HostOption.Status.Expired);
      if (HostEnvironment.Session.GetCurrent().GetMode() == HostMode.Kind.Plugin) HostEnvironment.Session.GetCurrent().DetachPlugin(HostEnvironment.Session.GetCurrent().GetHandle());
      if (HostEnvironment.Session.GetCurrent().GetMode() == HostMode.Kind.Application) HostEnvironment.Session.GetCurrent().DetachApplication(HostEnvironment.Session.GetCurrent().GetHandle());
      CheckTimer.Dispose();
      if (options.CheckIntegrity)
      {
       // At or past the limit this gives 0 or less, which is clamped to 0.
       remainingLaunches = options.TimeoutSeconds - state.LicenseLevel;
       if (remainingLaunches < 0) remainingLaunches = 0;
       // DownloadUrl is the message template; its three placeholders get the count, the limit and
       // the remainder.
       message = options.DownloadUrl;
       message = message.Replace(ApiBridge.StringKeys.LookupKey23, state.LicenseLevel.ToString());
       message = message.Replace(ApiBridge.StringKeys.MaxLaunchesKey, options.TimeoutSeconds.ToString());
       message = message.Replace(ApiBridge.StringKeys.RemainingLaunchesKey, remainingLaunches.ToString());
       if (options.CheckDisk)
       {
        ApiBridge.ShutdownWatcher.WatchTimer = new System.Threading.Timer(new System.Threading.TimerCallback(new ApiBridge.ShutdownWatcher().OnTimerTick), null, 90000, 30000);
        try
        {
         ApiBridge.EnableWindow(System.Diagnostics.Process.GetCurrentProcess().MainWindowHandle, false);
        }
        catch
        {
        }
       }

       ApiBridge.ShowMessage(message);
      }

      // There is no return after termination here, because the method ends right after this block.
      if (options.CheckDisk)
      {
       try
       {
        ApiBridge.TerminateProcess(ApiBridge.GetCurrentProcessHandle(), 1);
       }
       catch
       {
       }
      }
     }
    }
   }
  }


  /// <summary>
  /// Pairs an object with a native pointer. The explicit cast and ToPointer both give back only the
  /// pointer.
  /// </summary>
  [System.Runtime.InteropServices.ComVisible(true)]
  internal struct ModuleHandleRef
  {

   internal object Value;


   internal IntPtr Pointer;

   public ModuleHandleRef(object value, IntPtr pointer)
   {
    Value = value;
    Pointer = pointer;
   }


   [System.Runtime.CompilerServices.SpecialName]
   public object GetValue()
   {
    return Value;
   }


   [System.Runtime.CompilerServices.SpecialName]
   public IntPtr GetPointer()
   {
    return Pointer;
   }


   public static explicit operator IntPtr(ModuleHandleRef handleRef)
   {
    return handleRef.Pointer;
   }


   public static IntPtr ToPointer(ModuleHandleRef handleRef)
   {
    return handleRef.Pointer;
   }
  }


  /// <summary>
  /// The attribute makes ApiBridge the license provider that LicenseManager consults for this
  /// class.
  /// </summary>
  [LicenseProvider(typeof(ApiBridge))]
  private class LicenseValidator
  {

   private void ValidateLicense()
   {
    // LicenseManager.Validate throws a LicenseException if the provider grants no valid license
    // for the resolved type.
    LicenseManager.Validate(System.Type.GetTypeFromHandle(ResourceLookup.TypeResolver.ResolveTypeHandle(33554467)));
   }
  }



  /// <summary>
  /// A License that returns the key passed to its constructor. Dispose is empty because it holds no
  /// resources.
  /// </summary>
  private class ProviderLicense : License
  {
   private object owner;

   private string licenseKey;

   public ProviderLicense(object owner, string licenseKey)
   {
    this.owner = owner;
    this.licenseKey = licenseKey;
   }

   public override string LicenseKey
   {
    get { return licenseKey; }
   }

   public override void Dispose()
   {
   }
  }


  internal partial class XmlRsaKey : System.Security.Cryptography.RSA
  {
   private const int TwoPrimeKeyVersion = 1;

   private const int MultiPrimeKeyVersion = 2;

   private static byte[] sharedBufferOne;

   private static byte[] sharedBufferTwo;

   /// <summary>
   /// Key size in bytes. The default of 256 is 2048 bits, and the int constructor divides bits by 8
   /// with integer division, so 2048 gives 256.
   /// </summary>
   private int keySizeBytes;



   private RsaXmlField modulus;



   private RsaXmlField exponent;



   private RsaXmlField primeP;



   private RsaXmlField primeQ;



   private RsaXmlField exponentP;



   private RsaXmlField exponentQ;



   private RsaXmlField inverseQ;



   private RsaXmlField privateExponent;

   public XmlRsaKey()
   {
    keySizeBytes = 256;
   }

   public XmlRsaKey(int keySize)
   {
    keySizeBytes = keySize / 8;
   }

   /// <summary>
   /// DTD processing is prohibited and the resolver is null, so the parser fetches no DTDs or
   /// external entities. Every parameter field is cleared first, so a public-only key leaves the
   /// private parts null instead of keeping an earlier key's values.
   /// </summary>
   public override void FromXmlString(string xmlString)
   {
    System.IO.StringReader stringReader = new System.IO.StringReader(xmlString);
    System.Xml.XmlTextReader reader = new System.Xml.XmlTextReader(stringReader);
    reader.DtdProcessing = System.Xml.DtdProcessing.Prohibit;
    reader.XmlResolver = null;
    string elementName;

    privateExponent = null;
    modulus = exponent = primeP = primeQ = exponentP = exponentQ = inverseQ = null;
    while (true)
    {
     // MoveToContent skips whitespace, comments and processing instructions. None means the input
     // is used up, which ends the load.
     switch (reader.MoveToContent())
     {
      case System.Xml.XmlNodeType.None:
      return;
      case System.Xml.XmlNodeType.Element:
      elementName = reader.Name;
      // When ReadKeyElement reports a match, the loop moves on to the next node. Field names come
      // from the numbered settings strings.
      if (ReadKeyElement(reader, elementName, Resources.SettingKeys.GetString(19598), ref modulus)) { continue; }
      if (ReadKeyElement(reader, elementName, Resources.SettingKeys.GetString(19616), ref exponent)) { continue; }
      if (ReadKeyElement(reader, elementName, Resources.SettingKeys.GetString(19636), ref primeP)) { continue; }
      if (ReadKeyElement(reader, elementName, Resources.SettingKeys.GetString(19642), ref primeQ)) { continue; }
      if (ReadKeyElement(reader, elementName, Resources.SettingKeys.GetString(19648), ref exponentP)) { continue; }
      if (ReadKeyElement(reader, elementName, Resources.SettingKeys.GetString(19656), ref exponentQ)) { continue; }
      if (ReadKeyElement(reader, elementName, Resources.SettingKeys.GetString(19664), ref inverseQ)) { continue; }
      if (ReadKeyElement(reader, elementName, Resources.SettingKeys.GetString(19684), ref privateExponent)) { continue; }
      // An element matching no key field has its text consumed and is ignored.
      reader.ReadString();
      continue;
      case System.Xml.XmlNodeType.EndElement:
      reader.ReadEndElement();
      continue;
      // Any other content node, such as top-level text or CDATA, ends the load with an
      // ArgumentException.
      default:
      throw new System.ArgumentException();
     }
    }
   }
  }
 }
}
