// Stand-in for UnityEngine.Material: keeps the textures, offsets, scales and colours it is given.
using System.Collections.Generic;

namespace UnityEngine
{
    public class Material : Object
    {
        private readonly Dictionary<string, Texture> textures = new Dictionary<string, Texture>();
        private readonly Dictionary<string, Vector2> offsets = new Dictionary<string, Vector2>();
        private readonly Dictionary<string, Vector2> scales = new Dictionary<string, Vector2>();
        private readonly Dictionary<string, Color> colors = new Dictionary<string, Color>();

        // The renderer this material was instantiated for by Renderer.material, if any.
        internal Renderer Owner;

        /// <summary>
        /// Unity has no parameterless Material constructor. It needs a shader or a material to
        /// copy.
        /// </summary>
        public Material()
        {
        }

        // A copy of the source's values.
        public Material(Material source)
        {
            name = source.name;
            textures = new Dictionary<string, Texture>(source.textures);
            offsets = new Dictionary<string, Vector2>(source.offsets);
            scales = new Dictionary<string, Vector2>(source.scales);
            colors = new Dictionary<string, Color>(source.colors);
        }

        public void SetTexture(string name, Texture value)
        {
            textures[name] = value;
        }

        public Texture GetTexture(string name)
        {
            Texture value;
            return textures.TryGetValue(name, out value) ? value : null;
        }

        public void SetTextureOffset(string name, Vector2 value)
        {
            offsets[name] = value;
        }

        // (0, 0) when unset.
        public Vector2 GetTextureOffset(string name)
        {
            Vector2 value;
            return offsets.TryGetValue(name, out value) ? value : new Vector2(0f, 0f);
        }

        public void SetTextureScale(string name, Vector2 value)
        {
            scales[name] = value;
        }

        // (1, 1) when unset.
        public Vector2 GetTextureScale(string name)
        {
            Vector2 value;
            return scales.TryGetValue(name, out value) ? value : new Vector2(1f, 1f);
        }

        public void SetColor(string name, Color value)
        {
            colors[name] = value;
        }

        // Clear black (0, 0, 0, 0) when unset.
        public Color GetColor(string name)
        {
            Color value;
            return colors.TryGetValue(name, out value) ? value : new Color(0f, 0f, 0f, 0f);
        }
    }
}
