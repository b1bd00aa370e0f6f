// Stand-in for the Unity engine's rendering types. Nothing is drawn: textures hold their pixels,
// renderers their material and colour, particle systems whether they play.
namespace UnityEngine
{
    public enum TextureFormat { ARGB32 }

    public class Texture2D : Object
    {
        Color32[] pixels;
        public int width { get; private set; }
        public int height { get; private set; }

        public Texture2D(int width, int height, TextureFormat format = TextureFormat.ARGB32, bool mipChain = false, bool linear = false)
        {
            this.width = width;
            this.height = height;
            pixels = new Color32[width * height];
        }

        public Color32[] GetPixels32()
        {
            return (Color32[])pixels.Clone();
        }

        public void SetPixels32(Color32[] colors)
        {
            pixels = (Color32[])colors.Clone();
        }

        /// <summary>There is no GPU to upload the pixels to.</summary>
        public void Apply()
        {
        }
    }

    public class Material : Object
    {
        public Material(Material source)
        {
            name = source.name;
        }
    }

    public class Renderer : Component
    {
        public Material sharedMaterial;
    }

    public class SpriteRenderer : Renderer
    {
        public Color color = new Color(1, 1, 1);
    }

    public class MeshRenderer : Renderer
    {
    }

    /// <summary>No particles are simulated: it keeps whether it plays.</summary>
    public class ParticleSystem : Component
    {
        public bool isPlaying { get; private set; }

        public void Play() { isPlaying = true; }
        public void Stop() { isPlaying = false; }
        public void Clear() { }
    }
}
