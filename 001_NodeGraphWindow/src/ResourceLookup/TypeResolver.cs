using System;

namespace ResourceLookup
{
    /// <summary>
    /// Resolves the metadata tokens of the original licence build. Those tokens name other types in
    /// this build, and a type without a licence provider would validate, so no token resolves.
    /// </summary>
    internal static class TypeResolver
    {
        internal static RuntimeTypeHandle ResolveTypeHandle(int token)
        {
            throw new TypeLoadException();
        }
    }
}
