/*
 * Follows a PlayerController at the offset captured in Start, and eases camera rotation and
 * orthographic size toward targets set by SetRotate and SetZoom. LateUpdate smooths the position
 * every frame, and moves rotation and size only while their current values differ from their
 * targets. The velocity fields carry the smoothing state from frame to frame. isRotating is
 * cleared within 2 degrees of the target, and while it is set SetRotate ignores new nonzero
 * angles.
 */
using UnityEngine;

public class CameraFollow : MonoBehaviour
{
	public static CameraFollow instance;
	public PlayerController target;

	Vector3 offset;
	public float smoothRotate = 5;
	float currRotate, rotate;
	float currCameraSize, orthographicSize;
	public float smoothZoom = 5;
	public float maxSizeCamera = 10;

	Vector3 velocity;
	float rotateVel;
	float zoomVel;
	bool isRotating = false;
	
	void Awake()
	{
		instance = this;
		rotate = 0;
		orthographicSize = Camera.main.orthographicSize;
		currCameraSize = orthographicSize;
		
		velocity = Vector3.zero;
		rotateVel = 0f;
		zoomVel = 0f;
	}
	
	// Use this for initialization
	void Start () 
	{	
		offset = this.transform.position - target.transform.position;
	}
	
	void LateUpdate()
	{
		Vector3 source = transform.position;
		Vector3 target = this.target.transform.position + offset;
		this.transform.position = Vector3.SmoothDamp(source, target, ref velocity, Time.deltaTime);
		
		if(currRotate != rotate)
		{
			// Smooth time scales with frame time: smoothRotate 5 at 1/60 s gives 60 / 5 / 60 = 0.2
			// s.
			currRotate = Mathf.SmoothDamp(currRotate, rotate, ref rotateVel, 60 / smoothRotate * Time.deltaTime);
			isRotating = true;
			transform.SetRotation2D(currRotate);
		}
		if(Mathf.Abs(currRotate - rotate) <= 2)
		{
			isRotating = false;
		}
		
		if(currCameraSize != orthographicSize)
		{
			// Zoom speed follows SetZoom's smooth value, as rotation follows SetRotate's.
			currCameraSize = Mathf.SmoothDamp(currCameraSize, orthographicSize, ref zoomVel, 60 / smoothZoom * Time.deltaTime);
			Camera.main.orthographicSize = currCameraSize;
		}
	}
	
	public void SetRotate(float newRotate, float smooth = 5)
	{
		currRotate = transform.GetRotation2D();
		// A target of zero is always accepted, even in the middle of a turn.
		if(!isRotating || newRotate == 0)
		{
			rotate = newRotate;
		}
		smoothRotate = smooth;
	}
	
	public void SetZoom(float smooth = 3, bool isReset = false)
	{
		currCameraSize = Camera.main.orthographicSize;
		smoothZoom = smooth;
		
		if(isReset)
		{
			orthographicSize = 8;
			return;
		}
		
		// Range(0, 10) times 0.5 plus 8 gives a size from 8 to 13 with the default maxSizeCamera.
		orthographicSize = Random.Range(0, maxSizeCamera) * 0.5f + 8;
	}
}
