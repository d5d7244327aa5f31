// Stands in for Unity: Camera, TextMesh, Renderer and Material, kept as plain data (nothing is rendered).
using System;

namespace UnityEngine
{
    public class Camera : Behaviour { }

    public class TextMesh : Component
    {
        public string text;
    }

    public class Material : Object
    {
        public Color color = Color.white;
    }

    public class Renderer : Component
    {
        [NonSerialized] Material m_material;
        // Each renderer has its own material, as Unity's renderer.material gives.
        public Material material { get { return m_material ?? (m_material = new Material()); } set { m_material = value; } }
    }
}
