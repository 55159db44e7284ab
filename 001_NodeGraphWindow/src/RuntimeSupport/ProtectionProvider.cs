using System.ComponentModel;



namespace RuntimeSupport
{
    internal partial class ProtectionProvider : LicenseProvider
    {
    }

}
