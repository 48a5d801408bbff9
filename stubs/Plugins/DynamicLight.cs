// Stand-in for the DynamicLight2D plug-in (a 2D light renderer): keeps its material and the colliders
// that cast shadows; nothing is drawn.
using System.Collections.Generic;
using UnityEngine;

namespace DynamicLight2D
{
    public class DynamicLight : MonoBehaviour
    {
        public Material LightMaterial = new Material();
        public List<Collider2D> colliders = new List<Collider2D>();

        // The light mesh would be rebuilt here; there is no mesh.
        public void Rebuild()
        {
        }

        public void ResetColliderOnScene()
        {
            colliders.Clear();
        }

        public void AddCollidersFromScene(Collider2D collider)
        {
            colliders.Add(collider);
        }
    }
}
