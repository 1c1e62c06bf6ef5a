namespace Enchilada.Particles
{
    /// <summary>
    /// Context for emitter processing that maintains the last emitter time and current particle accumulation.
    /// </summary>
    public class TriggerContext
    {
        private int size;

        public double[] ParticleAccumulators { get; private set; } // double danger: need the wider range to track

        public double[] LastTriggerTimes { get; private set; }

        public TriggerContext(int size)
        {
            this.size = size;
            ParticleAccumulators = new double[size];
            LastTriggerTimes = new double[size];
        }

        /// <summary>
        /// Set the last trigger time to the current time but don't reset
        /// particle accumulators.
        /// </summary>
        /// <param name="time"></param>
        public void SetLastTriggerTime(double time)
        {
            for (int i = 0; i < size; i++)
            {
                LastTriggerTimes[i] = time;
            }
        }

        public void Reset(double time)
        {
            for (int i = 0; i < size; i++)
            {
                LastTriggerTimes[i] = time;
                ParticleAccumulators[i] = 0;
            }
        }
    }
}
