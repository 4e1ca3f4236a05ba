using UnityEngine;

namespace TordeMex
{
    // Casts aim at a world point: a controller cast flies where the stick points,
    // but a keyboard/mouse cast has no direction of its own, so it points at the cursor.
    internal static class Aim
    {
        private const float ControllerAimDistance = 10f;

        public static Vector2 CursorPoint(Player player)
        {
            CharacterData data = player.data;
            // No input device on the player's actions means keyboard and mouse. Without a main
            // camera the cursor cannot be mapped, so the stick branch is used instead.
            if ((data.playerActions == null || data.playerActions.Device == null)
                && MainCam.instance != null)
            {
                Vector3 cursor = MainCam.instance.cam.ScreenToWorldPoint(Input.mousePosition);
                return new Vector2(cursor.x, cursor.y);
            }
            Vector2 aim = data.input.aimDirection;
            // A stick under 0.1 in length aims right, because normalizing a near-zero vector would
            // put the point on the player.
            if (aim.sqrMagnitude < 0.01f) aim = Vector2.right;
            return (Vector2)player.transform.position
                + aim.normalized * ControllerAimDistance;
        }
    }
}
