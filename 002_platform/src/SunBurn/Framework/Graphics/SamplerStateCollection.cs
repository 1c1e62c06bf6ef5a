namespace BraveTo.SunBurn.Framework.Graphics
{
    /// <summary>
    /// Provides a staging area for managing sampler bindings on a device.
    /// </summary>
    public sealed class SamplerStateCollection
    {
        /// <summary>
        /// One dirty bit per slot is kept in an int, so the 16 slots use bits 0 to 15. Valid
        /// indices are 0 to 15. Any other index throws on the array access.
        /// </summary>
        private const int MAX_SAMPLERS = 16;
        private SamplerState[] maplocal;

        /// <summary>
        /// Whether the sampler collection has any dirty sampler states.
        /// </summary>
        public bool HasDirtySamplerStates
        {
            // Only bits 0 to 30 are ever set, so a dirty collection is always positive.
            get { return dirtybits > 0; }
        }

        /// <summary>
        /// Dirty local state bit flags.
        /// </summary>
        int dirtybits;

        /// <summary>
        /// Initialize memory locations for sampler collection and set initial defaults.
        /// </summary>
        internal SamplerStateCollection()
        {
            maplocal = new SamplerState[MAX_SAMPLERS];

            for (int i = 0; i < MAX_SAMPLERS; ++i)
            {
                maplocal[i] = SamplerState.LinearWrap;
            }

            // By default, all samplers should be updated
            dirtybits = int.MaxValue;
        }

        /// <summary>
        /// Reads a sampler state index and sets whether the state is dirty. Do not call this function
        /// unless confident about reading and interpreting the sampler state. Set the sampler
        /// object referencing the sampler state for a more managable interface.
        /// </summary>
        /// <param name="index">Index of the device sampler state to access.</param>
        /// <param name="isdirty">Whether the sampler state at the index is dirty and needs to reset.</param>
        /// <returns>Information on index in the map local array.</returns>
        public SamplerState GetSamplerStateInfo(int index, ref bool isdirty)
        {
            int mask = 1 << index;
            // isdirty is written before the array read, so an out-of-range index still changes it
            // before the throw.
            isdirty = ((dirtybits & mask) != 0);
            return maplocal[index];
        }

        /// <summary>
        /// Clears the dirty local state bit flags.
        /// </summary>
        public void ClearDirtySamplerStates()
        {
            dirtybits = 0;
        }

        /// <summary>
        /// Gets or sets a SamplerState for a given sampler array index.
        /// </summary>
        public SamplerState this[int index]
        {
            get { return maplocal[index]; }
            set
            {
                // Assigning the state already held does not mark the slot dirty.
                if (maplocal[index] != value)
                {
                    maplocal[index] = value;
                    dirtybits |= 1 << index;
                }
            }
        }
    }
}
