using System.Collections.Generic;
using HarmonyLib;
using UnityEngine;

namespace TordeMex
{
    // ResetStats leaves extra jumps and changed gravity behind; put the body back to a
    // single jump and the gravity it was first recorded with
    [HarmonyPatch(typeof(CharacterStatModifiers), "ResetStats")]
    internal static class StatResetFix
    {
        // each body's original gravity force
        internal static readonly Dictionary<Gravity, float> baseGravity =
            new Dictionary<Gravity, float>();

        private static void Postfix(CharacterStatModifiers __instance)
        {
            var data = __instance.GetComponent<CharacterData>();
            if (data != null)
            {
                data.jumps = 1;
                // The current jump count is capped to the single jump.
                if (data.currentJumps > 1)
                    data.currentJumps = 1;
            }

            var gravity = __instance.GetComponent<Gravity>();
            if (gravity == null) return;
            float original;
            // A body first seen here, before Gravity.Start recorded it, keeps its present gravity
            // as the baseline.
            if (baseGravity.TryGetValue(gravity, out original))
                gravity.gravityForce = original;
            else
                baseGravity[gravity] = gravity.gravityForce;
        }
    }

    // record each body's gravity as soon as it starts, before anything can change it
    [HarmonyPatch(typeof(Gravity), "Start")]
    internal static class GravityBaselinePatch
    {
        private static void Postfix(Gravity __instance)
        {
            // An entry already taken by ResetStats is not overwritten.
            if (!StatResetFix.baseGravity.ContainsKey(__instance))
                StatResetFix.baseGravity[__instance] = __instance.gravityForce;
        }
    }
}
