using System.ComponentModel;
namespace Composer.Licensing
{
    /// <summary>
    /// Licence provider for components.
    /// </summary>
    internal partial class AssemblyLicenseProvider : LicenseProvider
    {
        public override License GetLicense(LicenseContext context, System.Type type, object instance, bool allowExceptions)
        {
            return new LicenseValidation.ApiBridge().GetLicense(context, type, instance, allowExceptions);
        }
    }
}
