using System;
using System.ComponentModel;

namespace RegistrationForm
{
    /// <summary>
    /// Unregistered is the zero value, so a default never reads as registered.
    /// </summary>
    public enum LicenseStatus
    {
        Unregistered = 0,
        Registered
    }

    /// <summary>
    /// The program's registration, as the licence provider answers for it.
    /// </summary>
    [LicenseProvider(typeof(LicenseValidation.ApiBridge))]
    public class Registry
    {
        private static readonly Registry instance = new Registry();

        public static Registry Instance
        {
            get { return instance; }
        }

        /// <summary>
        /// Asked anew each time; any failure of the provider means not registered.
        /// </summary>
        public LicenseStatus IsRegistered
        {
            get
            {
                try
                {
                    return LicenseManager.IsValid(typeof(Registry)) ? LicenseStatus.Registered : LicenseStatus.Unregistered;
                }
                catch (Exception)
                {
                    return LicenseStatus.Unregistered;
                }
            }
        }
    }
}
