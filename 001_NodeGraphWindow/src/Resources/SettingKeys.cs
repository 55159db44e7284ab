using System.Reflection;
using System.Resources;

namespace Resources
{
    /// <summary>
    /// The licence code's string table. The table itself is not part of this program, so every
    /// lookup fails: a missing string never reads as text, null or "".
    /// </summary>
    internal static class SettingKeys
    {
        internal static string GetString(int id)
        {
            throw new MissingManifestResourceException();
        }

        internal static string vdNylDgQq(int id)
        {
            return GetString(id);
        }

        internal static string GetAssemblyPath(Assembly assembly)
        {
            return assembly.Location;
        }
    }
}
