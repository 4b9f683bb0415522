using Gardatra.Resource;
using Microsoft.Win32;

namespace Gardatra.APUtil
{
    /// <summary>
    /// Die Wurzelschlüssel der Registry, aus denen gelesen wird
    /// </summary>
    public enum RegistryRootKeys
    {
        HKEY_CLASSES_ROOT
    }

    /// <summary>
    /// Zugriff auf die Registry über einen Wurzelschlüssel
    /// </summary>
    internal static class RegUtils
    {
        /// <summary>
        /// Liest einen Wert aus
        /// </summary>
        /// <param name="rootKey">Wurzelschlüssel, z.B. HKEY_CLASSES_ROOT</param>
        /// <param name="keyPath">Schlüsselpfad im Wurzelschlüssel</param>
        /// <param name="valueName">Wertname, "" für den Standardwert</param>
        /// <param name="defaultValue">Standardwert, wenn Schlüssel oder Wert nicht vorhanden</param>
        /// <returns>Wert</returns>
        public static object ReadValue(RegistryRootKeys rootKey, string keyPath, string valueName, object defaultValue)
        {
            // HKEY_CLASSES_ROOT ist der einzige Wurzelschlüssel der Aufzählung.
            return Res.ReadValue(Registry.ClassesRoot, keyPath, valueName, defaultValue);
        }
    }
}
