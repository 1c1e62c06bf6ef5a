using System.Collections.Generic;

namespace BraveTo.SunBurn.Framework.Graphics.Effects
{
    /// <summary>
    /// Read-only view over the list given to the constructor; it wraps that list rather than
    /// copying it.
    /// </summary>
    public class EffectParameterCollection : global::System.Collections.ObjectModel.ReadOnlyCollection<EffectParameter>
    {
        /// <summary>
        /// Gets the effect parameter with the specified parameter name, returns null if not found.
        /// </summary>
        /// <value>The <see cref="BraveTo.SunBurn.Framework.Graphics.Effects.EffectParameter"/> with the specified parameter name.</value>
        public EffectParameter this[string name]
        {
            get
            {
                // Linear, case-sensitive ordinal search. With duplicate names the first match
                // wins, and a missing name gives null.
                for (int x = 0; x < Count; x++)
                {
                    if (this[x].Name == name)
                    {
                        return this[x];
                    }
                }

                return null;
            }
        }

        public EffectParameterCollection(IList<EffectParameter> list) : base(list) { }
    }
}
