using System.ComponentModel;
namespace Composer.Licensing
{
    /// <summary>
    /// Licence provider for components.
    /// </summary>
    internal partial class AssemblyLicenseProvider : LicenseProvider
    {
    }
}
