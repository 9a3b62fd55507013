/*
 * Shared helpers: a build-specific cache key for script URLs, and parsing of the request's
 * If-Modified-Since header.
 */
using System;
using System.Reflection;
using System.Web;
using System.Globalization;

namespace SharePoint.Ajax
{
    public static class Utility
    {
        /// <summary>
        /// The module version ID differs per compilation, so URLs carrying this hash change with
        /// each new build.
        /// </summary>
        internal static readonly string CacheKey = Assembly.GetExecutingAssembly().ManifestModule.ModuleVersionId.GetHashCode().ToString(CultureInfo.InvariantCulture);
        
        public static DateTime? GetLastModifiedUTC(HttpContext context)
        {
            DateTime? result = null;

            string lastMod = context.Request.Headers["If-Modified-Since"];
            
            if (!string.IsNullOrEmpty(lastMod))
            {
                DateTime chk;
                // Null is returned when the header is missing or unparsable; a parsed value is
                // converted to UTC.
                if (DateTime.TryParse(lastMod, CultureInfo.InvariantCulture, DateTimeStyles.AdjustToUniversal, out chk))
                {
                    result = chk;
                }
            }
            
            return result;
        }
    }
}
