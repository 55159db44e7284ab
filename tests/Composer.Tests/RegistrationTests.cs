using System.ComponentModel;
using System.Resources;
using Xunit;

namespace Composer.Tests
{
    public class RegistrationTests
    {
        [Fact]
        public void WithNoLicenceTheProgramIsUnregistered()
        {
            Assert.NotEqual(RegistrationForm.LicenseStatus.Registered, RegistrationForm.Registry.Instance.IsRegistered);
            Assert.Throws<LicenseException>(() => LicenseManager.Validate(typeof(RegistrationForm.Registry)));
        }

        [Fact]
        public void EveryLicenceProviderRefusesAlike()
        {
            LicenseProvider[] providers =
            {
                new LicenseValidation.ApiBridge(),
                new Composer.Licensing.AssemblyLicenseProvider(),
                new RuntimeSupport.ProtectionProvider()
            };
            foreach (LicenseProvider provider in providers)
            {
                Assert.Null(provider.GetLicense(LicenseManager.CurrentContext, typeof(RegistrationForm.Registry), null, false));
                Assert.Throws<LicenseException>(() => provider.GetLicense(LicenseManager.CurrentContext, typeof(RegistrationForm.Registry), null, true));
            }
        }

        [Fact]
        public void TheHiddenStringTableIsAbsentAndNeverReadsAsText()
        {
            Assert.Throws<MissingManifestResourceException>(() => Resources.SettingKeys.GetString(13852));
            Assert.Throws<MissingManifestResourceException>(() => Resources.SettingKeys.vdNylDgQq(12470));
        }
    }
}
