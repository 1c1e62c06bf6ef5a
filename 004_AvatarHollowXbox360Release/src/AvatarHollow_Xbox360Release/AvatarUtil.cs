/*
 * Loads the custom avatar animation assets once into a shared static table keyed by animation id,
 * then builds fresh animation objects from that table on request. LoadContent must run before
 * CreateAnimationData, because CreateAnimationData reads each entry with the dictionary indexer
 * and a missing key throws KeyNotFoundException. Each result maps the same nine custom ids to
 * players built from the loaded data, plus an Idle entry that uses a built-in preset instead of
 * loaded content.
 */
using System.Collections.Generic;
using AvatarAnimationCore;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using BraveTo.SunBurn.Engine.Core;
using BraveTo.SunBurn.Framework.Content;
using BraveTo.SunBurn.Framework.Primitives;

using GameLibrary;
using Xbox360;

namespace AvatarHollow_Xbox360Release
{
    public class AvatarUtil
    {
        /// <summary>
        /// Shared by every caller and filled only by LoadContent. A repeated load replaces entries
        /// under the same keys rather than adding duplicates.
        /// </summary>
        public static Dictionary<int, CustomAvatarAnimationData> animationReferenceData = new Dictionary<int, CustomAvatarAnimationData>();

        /// <summary>
        /// Loads each animation asset through the engine content database. A missing asset fails
        /// here instead of later during playback.
        /// </summary>
        public static void LoadContent()
        {
            animationReferenceData[(int)AvatarAnimations.SwingHammer] = BaseGameProgram.Instance.ContentDatabase.Load<CustomAvatarAnimationData>("AvatarAnimations/SwingHammer");
            animationReferenceData[(int)AvatarAnimations.Run] = BaseGameProgram.Instance.ContentDatabase.Load<CustomAvatarAnimationData>("AvatarAnimations/Run");
            animationReferenceData[(int)AvatarAnimations.Faint] = BaseGameProgram.Instance.ContentDatabase.Load<CustomAvatarAnimationData>("AvatarAnimations/Faint");
            animationReferenceData[(int)AvatarAnimations.QuickStrike] = BaseGameProgram.Instance.ContentDatabase.Load<CustomAvatarAnimationData>("AvatarAnimations/QuickStrike");
            animationReferenceData[(int)AvatarAnimations.SwirlingRage] = BaseGameProgram.Instance.ContentDatabase.Load<CustomAvatarAnimationData>("AvatarAnimations/SwirlingRage");
            animationReferenceData[(int)AvatarAnimations.RockOfAges] = BaseGameProgram.Instance.ContentDatabase.Load<CustomAvatarAnimationData>("AvatarAnimations/RockOfAges");
            animationReferenceData[(int)AvatarAnimations.ShootArrow] = BaseGameProgram.Instance.ContentDatabase.Load<CustomAvatarAnimationData>("AvatarAnimations/ShootArrow");
            animationReferenceData[(int)AvatarAnimations.CastPulse] = BaseGameProgram.Instance.ContentDatabase.Load<CustomAvatarAnimationData>("AvatarAnimations/CastPulse");
            // CastFinal is stored under the asset named Cast1, so the key and the asset name
            // differ in this one case.
            animationReferenceData[(int)AvatarAnimations.CastFinal] = BaseGameProgram.Instance.ContentDatabase.Load<CustomAvatarAnimationData>("AvatarAnimations/Cast1");
        }

        /// <summary>
        /// Returns a new dictionary with new player objects on every call, so each caller gets its
        /// own set of players while all of them are built from the same loaded reference data.
        /// </summary>
        public static Dictionary<int, IAvatarAnimation> CreateAnimationData()
        {
            Dictionary<int, IAvatarAnimation> d = new Dictionary<int, IAvatarAnimation>();

            CustomAvatarAnimationData ad = animationReferenceData[(int)AvatarAnimations.SwingHammer];
            // Each player receives the loaded name, length and keyframes, with null as its last
            // argument in every entry.
            d[(int)AvatarAnimations.SwingHammer] = new CustomAvatarAnimationPlayer(ad.Name, ad.Length, ad.Keyframes, null);

            ad = animationReferenceData[(int)AvatarAnimations.Faint];
            d[(int)AvatarAnimations.Faint] = new CustomAvatarAnimationPlayer(ad.Name, ad.Length, ad.Keyframes, null);

            ad = animationReferenceData[(int)AvatarAnimations.Run];
            d[(int)AvatarAnimations.Run] = new CustomAvatarAnimationPlayer(ad.Name, ad.Length, ad.Keyframes, null);

            ad = animationReferenceData[(int)AvatarAnimations.QuickStrike];
            d[(int)AvatarAnimations.QuickStrike] = new CustomAvatarAnimationPlayer(ad.Name, ad.Length, ad.Keyframes, null);

            ad = animationReferenceData[(int)AvatarAnimations.SwirlingRage];
            d[(int)AvatarAnimations.SwirlingRage] = new CustomAvatarAnimationPlayer(ad.Name, ad.Length, ad.Keyframes, null);

            ad = animationReferenceData[(int)AvatarAnimations.RockOfAges];
            d[(int)AvatarAnimations.RockOfAges] = new CustomAvatarAnimationPlayer(ad.Name, ad.Length, ad.Keyframes, null);

            ad = animationReferenceData[(int)AvatarAnimations.ShootArrow];
            d[(int)AvatarAnimations.ShootArrow] = new CustomAvatarAnimationPlayer(ad.Name, ad.Length, ad.Keyframes, null);

            ad = animationReferenceData[(int)AvatarAnimations.CastPulse];
            d[(int)AvatarAnimations.CastPulse] = new CustomAvatarAnimationPlayer(ad.Name, ad.Length, ad.Keyframes, null);

            ad = animationReferenceData[(int)AvatarAnimations.CastFinal];
            d[(int)AvatarAnimations.CastFinal] = new CustomAvatarAnimationPlayer(ad.Name, ad.Length, ad.Keyframes, null);

            // Idle is the only entry that has no loaded data behind it. It uses the built-in
            // Stand1 preset, so it never depends on LoadContent.
            d[(int)AvatarAnimations.Idle] = new AvatarAnimation(AvatarAnimationPreset.Stand1);

            return d;
        }
    }
}
