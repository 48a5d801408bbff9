/*
 * Plays a one-shot ring that grows from startSize to endSize over totalTime and then recycles
 * itself, while the sprite fades out over the second half.
 */
using UnityEngine;
using DG.Tweening;

public class CircleEfx : MonoBehaviour 
{
	public SpriteRenderer sprite;
	public float startSize = 1f;
	public float endSize = 2.5f;
	public float totalTime = 1f;
	
	public void Run(Vector3 pos)
	{
		transform.position = pos;
		transform.SetScale(startSize);
		transform.DOScale(endSize, totalTime).OnComplete(() => {
			gameObject.Recycle();
		});
		
		if(sprite != null)
		{
			sprite.SetAlpha(1);
			sprite.DOFade(0, totalTime * 0.5f).SetDelay(totalTime * 0.5f);
		}
	}
}
