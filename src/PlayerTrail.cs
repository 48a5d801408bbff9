/*
 * Pooled trail segment that follows the player until Kill detaches it and recycles it, either at
 * once or after a five-second tween, and takes its colours from a two-entry palette.
 */
using UnityEngine;
using DG.Tweening;

public class PlayerTrail : MonoBehaviour
{
    /// <summary>
    /// Prevents a second Kill from recycling twice; cleared when the pool reuses it.
    /// </summary>
    private bool isKilled;
    public TrailRenderer trail;
    public SpriteRenderer sprite;

    public void Kill(bool immediately = false) {
        if (isKilled) {
            return;
        }

        isKilled = true;
        transform.parent = null;

        if (immediately) {
            transform.DOKill();
            if (trail != null) {
                trail.Clear();
            }
            gameObject.Recycle();
        } else {
            transform.DOScale(1, 5).OnComplete(()=> {
                if (trail != null) {
                    trail.Clear();
                }
                gameObject.Recycle();
            });
        }
    }

    private void OnEnable() {
        isKilled = false;
        trail.sortingLayerName = "Default";
        trail.sortingOrder = 1;
    }

    public void SetColor(Color[] col) {
        // Index 0 colours the sprite and trail head; index 1 the trail tail.
        sprite.color = col[0];
        trail.startColor = col[0];
        trail.endColor = col[1];
    }
}
