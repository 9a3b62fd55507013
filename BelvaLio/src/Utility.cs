/*
 * Turns the running assembly's module version ID, a GUID that normally differs between builds,
 * into a text key computed once per class.
 */
using System.Xml.Serialization;
using System.Reflection;
using System.Globalization;

namespace BelvaLio
{
    internal class Utility
    {
        #region "Provider"
        /// <summary>
        /// InvariantCulture keeps the text identical across locales, including any minus sign.
        /// </summary>
        internal static readonly string CacheKey = Assembly.GetExecutingAssembly().ManifestModule.ModuleVersionId.GetHashCode().ToString(CultureInfo.InvariantCulture);
        #endregion 

    }

    public class AllemexCache
    {
        /// <summary>
        /// Holds the same value as Utility.CacheKey, but can be reached from outside the assembly.
        /// </summary>
        public static readonly string Key = Assembly.GetExecutingAssembly().ManifestModule.ModuleVersionId.GetHashCode().ToString(CultureInfo.InvariantCulture);
    }


}
