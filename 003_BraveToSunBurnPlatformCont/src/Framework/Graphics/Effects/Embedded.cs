/*
 * Loads effect programs by name from one static content database, which the static constructor
 * creates and assigns to the platform's ownership.
 */
using BraveTo.SunBurn.Framework.Core;
using BraveTo.SunBurn.Framework.Content;
using BraveTo.SunBurn.Framework.Graphics.Effects;

namespace BraveTo.SunBurn.Framework.Graphics.Effects
{
    internal class Embedded
    {
        static ContentDatabase db;
        static Embedded()
        {
            db = new ContentDatabase("BraveTo.SunBurn.Platform");
            Platform.Instance.AssignOwnership(db);
        }

        public static EffectProgram GetEmbeddedEffectProgram(string effectname)
        {
            // Loads the named Effect and returns only its Program, as DefaultEffect's constructor
            // does for "Shaders/DefaultEffect".
            return db.Load<Effect>(effectname).Program;
        }
    }
}
