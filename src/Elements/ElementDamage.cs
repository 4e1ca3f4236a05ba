using UnityEngine;

namespace TordeMex.Elements
{
    // Element damage lands THROUGH the local holder's CallTakeDamage, never the bare
    // networked healthHandler.Damage, so it is only dealt on the target's owner.
    internal static class ElementDamage
    {
        public static void Deal(Player target, float amount, Player source)
        {
            // Dead targets and zero or negative amounts are dropped, so an empty burn tick deals
            // nothing.
            if (target == null || target.data.dead || amount <= 0f)
            {
                return;
            }
            if (target.data.view == null || !target.data.view.IsMine)
            {
                return; // each client burns its own copy; the owner's broadcast kills
            }
            // The damage vector points straight up, with a length equal to the amount.
            target.data.healthHandler.CallTakeDamage(Vector2.up * amount, target.transform.position, null, source, true);
        }
    }
}
