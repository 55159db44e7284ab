using System.ComponentModel;
using Xunit;

namespace Composer.Tests
{
    public class RegistrationTests
    {
        [Fact]
        public void WithNoLicenceTheProgramIsUnregistered()
        {
            Assert.NotEqual(RegistrationForm.LicenseStatus.Registered, RegistrationForm.Registry.Instance.IsRegistered);
            // With no licence present, LicenseManager.Validate must throw rather than grant one.
            Assert.Throws<LicenseException>(() => LicenseManager.Validate(typeof(RegistrationForm.Registry)));
        }
    }
}
