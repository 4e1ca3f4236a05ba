/*
 * Draws a short-lived jagged line between two points. Draw builds a standalone object with its own
 * LineRenderer and material. Jag lays nine points along the segment and pushes the inner ones
 * sideways at random. Update reshapes the bolt on about half the frames, fades its colour and
 * thins it, and destroys it after 0.18 seconds.
 */
using TordeMex.Art;
using UnityEngine;

namespace TordeMex.Elements
{
    // The Shock element's visual: a brief pale-blue lightning bolt between two points,
    // its own silent renderer, despawned once its short window ends.
    internal class Bolt : MonoBehaviour
    {
        private const float Seconds = 0.18f;
        private LineRenderer line;
        private Vector3 a;
        private Vector3 b;
        private float t;

        public static void Draw(Vector3 from, Vector3 to)
        {
            var go = new GameObject("Bolt");
            var bolt = go.AddComponent<Bolt>();
            bolt.a = from;
            bolt.b = to;
            bolt.line = go.AddComponent<LineRenderer>();
            bolt.line.material = new Material(Shader.Find("Sprites/Default"));
            bolt.line.positionCount = 9;
            bolt.line.sortingOrder = 120;
            bolt.Jag();
        }

        private void Jag()
        {
            // Perpendicular in the XY plane; if both ends coincide the direction is zero, and the
            // bolt stays straight.
            Vector3 perp = Vector3.Cross((b - a).normalized, Vector3.forward);
            for (int i = 0; i < line.positionCount; i++)
            {
                float frac = (float)i / (line.positionCount - 1);
                // The endpoints keep zero offset so the bolt always touches both points.
                float jag = i == 0 || i == line.positionCount - 1 ? 0f : Random.Range(-0.5f, 0.5f);
                line.SetPosition(i, Vector3.Lerp(a, b, frac) + perp * jag);
            }
        }

        private void Update()
        {
            t += Time.deltaTime;
            if (t >= Seconds)
            {
                Destroy(line.material);
                Destroy(gameObject);
                return;
            }
            if (Random.value < 0.5f)
            {
                Jag(); // re-jag most frames so it crackles not slides
            }
            float left = 1f - t / Seconds;
            line.startColor = line.endColor = new Color(0.75f, 0.95f, 1f, left);
            // Width runs from 0.27 at the start (0.18 × 1.5) down toward 0.09 as alpha reaches
            // zero.
            line.startWidth = line.endWidth = Seconds * (0.5f + left);
        }
    }
}
