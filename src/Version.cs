/*
 * Exposes a fixed package name and version string as constants.
 */
namespace TelriDor
{
    public static class Version
    {
        public const string PkgName = "INBXMGT";
        /// <summary>
        /// Referencing assemblies copy const values in when they compile.
        /// </summary>
        public const string PkgVersion = "24R2.1.005.0001";
    }
}
