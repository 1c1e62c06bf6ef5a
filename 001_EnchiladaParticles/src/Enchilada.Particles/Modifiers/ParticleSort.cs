/*
 * Sorts particles by distance from the camera, farthest first, with a recursive quicksort. Each
 * particle is four consecutive vertices, so left, right and the partition cursors count particles,
 * and every array access is scaled by 4.
 */
using BraveTo.SunBurn.Framework.Primitives;
namespace Enchilada.Particles
{
    public class ParticleSort
    {
        delegate float floatFunc(Vector3 p1);

        public static void Sort(Vector3 cameraPosition, ParticleVertex[] particles, int left, int right)
        {
            floatFunc getDistance = (p1) => (cameraPosition - p1).Length();
            var l = left; var r = right;
            // The pivot is the middle particle's distance; for left 0 and right 9 that is particle
            // 4, read at vertex 16.
            int middle = (left + right) / 2;
            float distance = getDistance(particles[middle * 4].Position);
            while (l <= r)
            {
                while ((cameraPosition - particles[l * 4].Position).Length() > distance) { l++; }
                while ((cameraPosition - particles[r * 4].Position).Length() < distance) { r--; }
                // All four vertices are swapped together so that each particle's quad stays
                // intact.
                if (l <= r)
                {

                    var tp = particles[l * 4];
                    var tp1 = particles[l * 4 + 1];
                    var tp2 = particles[l * 4 + 2];
                    var tp3 = particles[l * 4 + 3];

                    particles[l * 4] = particles[r * 4];
                    particles[l * 4 + 1] = particles[r * 4 + 1];
                    particles[l * 4 + 2] = particles[r * 4 + 2];
                    particles[l * 4 + 3] = particles[r * 4 + 3];

                    particles[r * 4] = tp;
                    particles[r * 4 + 1] = tp1;
                    particles[r * 4 + 2] = tp2;
                    particles[r * 4 + 3] = tp3;
                    l++;
                    r--;
                }
            }
            // Recurses only into sides that still hold at least two particles.
            if (left < r) { Sort(cameraPosition, particles, left, r); }
            if (l < right) { Sort(cameraPosition, particles, l, right); }
        }
    }

}
