// Stand-in for Unity's renderer components (cameras, sprites, materials, trails, text meshes, particles,
// rect transforms): their values are kept for the scripts to read; nothing is drawn.
namespace UnityEngine
{
    public class RectTransform : Component
    {
        public Vector2 sizeDelta { get; set; }

        // The rect of sizeDelta, centred on the pivot.
        public Rect rect => new Rect(-sizeDelta.x / 2, -sizeDelta.y / 2, sizeDelta.x, sizeDelta.y);
    }

    public class Camera : Behaviour
    {
        public float orthographicSize { get; set; } = 5f;

        // The first active, enabled camera tagged "MainCamera".
        public static Camera main
        {
            get
            {
                foreach (var go in Engine.objects)
                    if (go.tag == "MainCamera" && go.activeInHierarchy)
                        foreach (var cam in go.GetComponents<Camera>())
                            if (cam.enabled)
                                return cam;
                return null;
            }
        }
    }

    public class Sprite : Object
    {
    }

    public class Material : Object
    {
        public Color color { get; set; } = Color.white;
    }

    public class Renderer : Component
    {
        public bool enabled { get; set; } = true;
        public string sortingLayerName { get; set; } = "Default";
        public int sortingOrder { get; set; }
    }

    public class SpriteRenderer : Renderer
    {
        public Color color { get; set; } = Color.white;
        public Sprite sprite { get; set; }
    }

    public class TrailRenderer : Renderer
    {
        public Color startColor { get; set; } = Color.white;
        public Color endColor { get; set; } = Color.white;
        public float time { get; set; } = 5f;

        // No trail points are kept, so there is nothing to clear.
        public void Clear()
        {
        }
    }

    public class TextMesh : Component
    {
        public string text { get; set; } = "";
        public Color color { get; set; } = Color.white;
    }

    public class ParticleSystem : Component
    {
        public float emissionRate { get; set; }
    }
}
