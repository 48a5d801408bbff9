/*
 * Controls a group of child objects: shows a leading count, hides one at random, and rotates,
 * flips or shifts them together, undoing the last shift when disabled.
 */
using UnityEngine;

public class TrashChild : MonoBehaviour
{
	public GameObject[] trashes;
	private bool isAutoRotate;
	
	private Vector3 offset = Vector3.zero;

	private void OnDisable()
	{
		// Moves children back by the last stored offset, then clears it so a second disable moves
		// nothing.
		SetChildPositionOffset(-offset);
		offset = Vector3.zero;
	}
	public void SetSize(int size)
	{
		for (int i = 0; i < trashes.Length; i++)
		{
			if (i < size)
			{
				// Only shown children are registered as light colliders; size 2 of 4 registers and
				// shows the first two.
				MapRegenaration.instance.player.dynLight.AddCollidersFromScene(trashes[i].GetComponent<Collider2D>());
			}
			trashes[i].SetActive((i < size));
		}
	}
	public void SetFlip(float x = 1, float y = 1)
	{
		transform.SetScale(x, y);
	}
	public void SetHide(bool isRandom = false)
	{
		int random = Random.Range(0, trashes.Length);
		for (int i = 0; i < trashes.Length; i++)
		{
			// With isRandom, exactly one random child is hidden; otherwise all are shown.
			trashes[i].SetActive(!(isRandom && random == i));
		}
	}
	public void SetChildRotate(float rotate)
	{
		for (int i = 0; i < trashes.Length; i++)
		{
			trashes[i].transform.SetRotation2D(rotate, Space.Self);
		}
	}
	public void SetChildPositionOffset(Vector3 os)
	{
		offset = os;
		for (int i = 0; i < trashes.Length; i++)
		{
			trashes[i].transform.localPosition += offset;
		}
	}
}
