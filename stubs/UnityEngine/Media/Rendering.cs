// Unity engine stand-in: renderers, meshes, materials and the scene's render settings. They keep their state;
// nothing is drawn.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    /// <summary>A material: named colour and texture properties (a blank one has _Color and _MainTex, as Unity's standard shader).</summary>
    public class Material : Object
    {
        private readonly Dictionary<string, Color> _colors = new Dictionary<string, Color> { { "_Color", Color.white } };
        private readonly Dictionary<string, Texture> _textures = new Dictionary<string, Texture> { { "_MainTex", null } };

        internal Material()
        {
        }

        /// <summary>A copy of the source with the same property values (what Renderer.material makes).</summary>
        internal Material(Material source)
        {
            name = source.name;
            _colors = new Dictionary<string, Color>(source._colors);
            _textures = new Dictionary<string, Texture>(source._textures);
        }

        public Color color
        {
            get { return GetColor("_Color"); }
            set { SetColor("_Color", value); }
        }

        public Texture mainTexture
        {
            get
            {
                Texture t;
                return _textures.TryGetValue("_MainTex", out t) ? t : null;
            }
            set { SetTexture("_MainTex", value); }
        }

        /// <summary>
        /// True only for the property names this material holds: _Color and _MainTex from the
        /// start, plus any name ever passed to SetColor or SetTexture. Unity's HasProperty asks the
        /// material's shader instead, so setting an unknown name does not make it a property there,
        /// and the Standard shader's other properties count in Unity but not here.
        /// </summary>
        public bool HasProperty(string name)
        {
            return _colors.ContainsKey(name) || _textures.ContainsKey(name);
        }

        internal Color GetColor(string name)
        {
            Color c;
            return _colors.TryGetValue(name, out c) ? c : new Color(0f, 0f, 0f, 0f);
        }

        public void SetColor(string name, Color value)
        {
            _colors[name] = value;
        }

        public void SetTexture(string name, Texture value)
        {
            _textures[name] = value;
        }
    }

    /// <summary>The lighting of the scene.</summary>
    public static class RenderSettings
    {
        private static Material _skybox;

        public static Color ambientLight = new Color(0.212f, 0.227f, 0.259f, 1f);

        /// <summary>The skybox material; unless set, a blank six-sided skybox (its _Tint is mid grey).</summary>
        public static Material skybox
        {
            get
            {
                if (ReferenceEquals(_skybox, null))
                {
                    _skybox = new Material { name = "Default-Skybox" };
                    _skybox.SetColor("_Tint", new Color(0.5f, 0.5f, 0.5f, 0.5f));
                }
                return _skybox;
            }
            set { _skybox = value; }
        }
    }

    public class Mesh : Object
    {
        /// <summary>
        /// Internal here, while Unity's Mesh has a public constructor, so scripts cannot make a
        /// mesh with new Mesh().
        /// </summary>
        internal Mesh()
        {
        }
    }

    public class Font : Object
    {
        internal Font()
        {
        }
    }

    public class MeshFilter : Component
    {
        private Mesh _sharedMesh;

        public Mesh sharedMesh
        {
            get { return _sharedMesh; }
            set { _sharedMesh = value; }
        }
    }

    public class Renderer : Component
    {
        private bool _enabled = true;
        private Material _sharedMaterial;
        [NonSerialized] private bool _ownsMaterial;

        public bool enabled
        {
            get { return _enabled; }
            set { _enabled = value; }
        }

        public Material sharedMaterial
        {
            get { return _sharedMaterial; }
            set
            {
                _sharedMaterial = value;
                _ownsMaterial = false;
            }
        }

        /// <summary>This renderer's own copy of its material, made on first use (a blank one if it has none).</summary>
        public Material material
        {
            get
            {
                if (!_ownsMaterial || _sharedMaterial == null)
                {
                    _sharedMaterial = _sharedMaterial != null ? new Material(_sharedMaterial) { name = _sharedMaterial.name + " (Instance)" } : new Material { name = "Default-Material (Instance)" };
                    _ownsMaterial = true;
                }
                return _sharedMaterial;
            }
        }
    }

    public class MeshRenderer : Renderer
    {
    }

    public class SkinnedMeshRenderer : Renderer
    {
        private Mesh _sharedMesh;

        public Mesh sharedMesh
        {
            get { return _sharedMesh; }
            set { _sharedMesh = value; }
        }
    }

    public class TrailRenderer : Renderer
    {
        private float _time = 5f;
        private float _widthMultiplier = 1f;

        public float time
        {
            get { return _time; }
            set { _time = value; }
        }

        public float widthMultiplier
        {
            get { return _widthMultiplier; }
            set { _widthMultiplier = value; }
        }
    }
}
