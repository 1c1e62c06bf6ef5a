using System.Collections.Generic;

namespace BraveTo.SunBurn.Framework.Graphics.Effects
{
    public class EffectTechniqueCollection : global::System.Collections.ObjectModel.ReadOnlyCollection<EffectTechnique>
    {
        /// <summary>
        /// Gets the effect technique with the specified name, returns null if not found.
        /// </summary>
        /// <value>The <see cref="BraveTo.SunBurn.Framework.Graphics.Effects.EffectTechnique"/> with the specified name.</value>
        public EffectTechnique this[string name]
        {
            get
            {
                // Linear search by exact, case-sensitive name. The first match wins when two
                // techniques share a name, and null is returned when none match.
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

        public EffectTechniqueCollection(IList<EffectTechnique> list) : base(list) { }
    }
}
