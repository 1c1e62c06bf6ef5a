/*
 * Holds one string constant that other code can read.
 */
namespace BraveTo.SunBurn.Framework
{
    public class VersionInfo
    {
        /// <summary>
        /// As a const, the value is compiled into each referencing assembly.
        /// </summary>
        public const string CurrentVersion = "2.1.11.1";
    }
}
