using System;
using UnityEngine;

namespace TordeMex.Art
{
    /// <summary>Primitive sprites generated once at runtime and shared by every card illustration.</summary>
    internal static class ArtSprites
    {
        /// <summary>
        /// Each sprite is built on first access and then reused by every illustration.
        /// </summary>
        private static Sprite softCircle;
        private static Sprite solidCircle;
        private static Sprite ring;
        private static Sprite shard;

        /// <summary>A round blob that fades out towards its rim.</summary>
        public static Sprite SoftCircle
        {
            get
            {
                // Alpha is (1 - distance)²: 1 at the centre, 0.25 at half radius, and 0 at the rim
                // and in the square's corners.
                return softCircle ?? (softCircle = Make(64,
                    (x, y) => Mathf.Pow(Mathf.Clamp01(1f - Dist(x, y)), 2f)));
            }
        }

        /// <summary>A filled disc with a thin anti-aliased edge.</summary>
        public static Sprite SolidCircle
        {
            get
            {
                // Multiplying by 20 holds alpha at 1 out to distance 0.95, so the edge fades over
                // the last 5% of the radius.
                return solidCircle ?? (solidCircle = Make(64,
                    (x, y) => Mathf.Clamp01((1f - Dist(x, y)) * 20f)));
            }
        }

        /// <summary>A thin ring near the sprite's edge.</summary>
        public static Sprite Ring
        {
            get
            {
                // Alpha peaks at distance 0.88 and reaches 0 at 1/14 (about 0.07) either side,
                // giving a band of roughly 0.81 to 0.95.
                return ring ?? (ring = Make(128,
                    (x, y) => Mathf.Clamp01(1f - Mathf.Abs(Dist(x, y) - 0.88f) * 14f)));
            }
        }

        /// <summary>A narrow diamond, its left half lit and its right half shaded.</summary>
        public static Sprite Shard
        {
            get
            {
                return shard ?? (shard = Make(64,
                    (x, y) =>
                    {
                        // A value of 1 marks the diamond's outline: its half-width on x is 0.55
                        // and its half-height on y is 1.
                        float diamond = Mathf.Abs(x) / 0.55f + Mathf.Abs(y);
                        return Mathf.Clamp01((1f - diamond) * 14f);
                    },
                    (x, y) => x < 0f ? 1f : 0.72f));
            }
        }

        private static float Dist(float x, float y)
        {
            return Mathf.Sqrt(x * x + y * y);
        }

        /// <summary>
        /// Rasterises a square sprite; alpha and shade are sampled over -1..1 on both axes.
        /// </summary>
        private static Sprite Make(int size, Func<float, float, float> alpha, Func<float, float, float> shade = null)
        {
            var texture = new Texture2D(size, size, TextureFormat.RGBA32, false)
            {
                wrapMode = TextureWrapMode.Clamp,
                filterMode = FilterMode.Bilinear
            };
            var pixels = new Color[size * size];
            for (int row = 0; row < size; row++)
            {
                for (int col = 0; col < size; col++)
                {
                    // Sampling at pixel centres keeps u and v inside -1..1. With 64 pixels, column
                    // 0 maps to -0.984.
                    float u = (col + 0.5f) / size * 2f - 1f;
                    float v = (row + 0.5f) / size * 2f - 1f;
                    float s = shade != null ? shade(u, v) : 1f;
                    // Shade only sets the grey level. The Image colour multiplies it, so 0.72
                    // darkens the tint without changing alpha.
                    pixels[row * size + col] = new Color(s, s, s, alpha(u, v));
                }
            }
            texture.SetPixels(pixels);
            texture.Apply();
            return Sprite.Create(texture, new Rect(0f, 0f, size, size), new Vector2(0.5f, 0.5f), 100f);
        }
    }
}
