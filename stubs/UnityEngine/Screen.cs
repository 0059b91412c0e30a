// Stand-in for Unity's engine: the screen and the textures that read it. A frame shows each visible SpriteRenderer as a
// small dot of its colour at its place, seen from a camera centred on the origin that shows 7 units above and below it.
using System.Linq;
using BigGustave;

namespace UnityEngine
{
    public static class Screen
    {
        public static int width => 320;

        public static int height => 240;
    }

    public enum TextureFormat
    {
        RGB24
    }

    public class Texture2D : Object
    {
        private readonly int width, height;
        private readonly Color[] pixels;

        public Texture2D(int width, int height, TextureFormat format, bool mipmap)
        {
            this.width = width;
            this.height = height;
            pixels = new Color[width * height];
        }

        /// <summary>
        /// Reads the source rectangle of the frame into the texture at (destX, destY), both counted from the bottom left.
        /// </summary>
        public void ReadPixels(Rect source, int destX, int destY)
        {
            float scale = Screen.height / 14f;
            foreach (var sprite in Engine.ActiveComponents().OfType<SpriteRenderer>().Where(sprite => sprite.enabled))
            {
                int centreX = (int)(Screen.width / 2 + sprite.transform.position.x * scale - source.x) + destX;
                int centreY = (int)(Screen.height / 2 + sprite.transform.position.y * scale - source.y) + destY;
                for (int x = centreX - 1; x <= centreX + 1; x++)
                {
                    for (int y = centreY - 1; y <= centreY + 1; y++)
                    {
                        if (x >= 0 && x < width && y >= 0 && y < height)
                        {
                            pixels[y * width + x] = sprite.color;
                        }
                    }
                }
            }
        }

        public void Apply()
        {
        }

        public byte[] EncodeToPNG()
        {
            var png = PngBuilder.Create(width, height, false);
            for (int y = 0; y < height; y++)
            {
                for (int x = 0; x < width; x++)
                {
                    Color pixel = pixels[y * width + x];
                    png.SetPixel((byte)(pixel.r * 255), (byte)(pixel.g * 255), (byte)(pixel.b * 255), x, height - 1 - y);
                }
            }
            return png.Save();
        }
    }
}
