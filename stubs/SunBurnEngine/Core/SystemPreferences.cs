// Stand-in for the SunBurn engine (not rebuilt): the user's system preferences handed to every manager.
namespace BraveTo.SunBurn.Engine.Core
{
    /// <summary>
    /// Level of detail asked for.
    /// </summary>
    public enum DetailPreference
    {
        /// <summary>
        /// Low detail.
        /// </summary>
        Low,

        /// <summary>
        /// Medium detail.
        /// </summary>
        Medium
    }

    /// <summary>
    /// Texture sampling asked for.
    /// </summary>
    public enum SamplingPreference
    {
        /// <summary>
        /// Anisotropic filtering, up to <see cref="ISystemPreferences.MaxAnisotropy"/>.
        /// </summary>
        Anisotropic
    }

    /// <summary>
    /// The preferences managers read in ApplyPreferences.
    /// </summary>
    public interface ISystemPreferences
    {
        /// <summary>Highest anisotropy used.</summary>
        int MaxAnisotropy { get; }
    }

    /// <summary>
    /// Preferences the program fills in.
    /// </summary>
    public class SystemPreferences : ISystemPreferences
    {
        /// <summary>Effect detail.</summary>
        public DetailPreference EffectDetail { get; set; }

        /// <summary>Lighting detail.</summary>
        public DetailPreference LightingDetail { get; set; }

        /// <summary>Shadow detail.</summary>
        public DetailPreference ShadowDetail { get; set; }

        /// <summary>Shadow quality, 0 to 1.</summary>
        public float ShadowQuality { get; set; }

        /// <summary>Post-processing detail.</summary>
        public DetailPreference PostProcessingDetail { get; set; }

        /// <summary>Texture sampling.</summary>
        public SamplingPreference TextureSampling { get; set; }

        /// <summary>Highest anisotropy used.</summary>
        public int MaxAnisotropy { get; set; }
    }
}
