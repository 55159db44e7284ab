using System.ComponentModel;



namespace RuntimeSupport
{
    internal partial class ProtectionProvider : LicenseProvider
    {
        public override License GetLicense(LicenseContext context, System.Type type, object instance, bool allowExceptions)
        {
            return new LicenseValidation.ApiBridge().GetLicense(context, type, instance, allowExceptions);
        }
    }

}
