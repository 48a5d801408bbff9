/*
 * Extension methods that read or overwrite single parts of colors, positions, scales and rotations
 * on Unity objects. Setters copy the struct property, change its fields and assign it back,
 * because Color and Vector3 properties return copies.
 */
using UnityEngine;
using UnityEngine.UI;

public static class CanvasExtensions
{
    public static void SetAlpha(this Text text, float a)
    {
        var color = text.color;
        color.a = a;
        text.color = color;
    }
}

public static class SpriteExtensions
{
	public static Color GetColor(this SpriteRenderer sprite)
	{
		return sprite.color;
	}
	
	public static void SetColor(this SpriteRenderer sprite, Color color)
	{
		sprite.color = color;
	}

	/// <summary>
	/// Only RGB is replaced; the current alpha is kept.
	/// </summary>
	public static void SetColor(this SpriteRenderer sprite, float r, float g, float b)
	{
		var color = sprite.color;
		color.r = r;
		color.g = g;
		color.b = b;
		sprite.color = color;
	}
	
	/// <summary>
	/// Byte-style channels are divided by 255, so 255 gives 1 and 128 gives about 0.5; alpha is
	/// kept.
	/// </summary>
	public static void SetColor(this SpriteRenderer sprite, int r, int g, int b)
	{
		var color = sprite.color;
		color.r = r / 255f;
		color.g = g / 255f;
		color.b = b / 255f;
		sprite.color = color;
	}	
	
	public static void SetAlpha(this SpriteRenderer sprite, float a)
	{
		var color = sprite.color;
		color.a = a;
		sprite.color = color;
	}
	
	public static void SetAlpha(this Material mat, float a)
	{
		var color = mat.color;
		color.a = a;
		mat.color = color;
	}

	public static void SetColor(this TextMesh text, Color color)
	{
		text.color = color;
	}

	public static void SetAlpha(this TextMesh text, float a)
	{
		var color = text.color;
		color.a = a;
		text.color = color;
	}
}

public static class TransformExtensions
{
	public static Vector3 GetPosition(this Transform tf)
	{
		return tf.position;
	}
	
	public static float GetPosX(this Transform tf)
	{
		return tf.position.x;
	}
	
	public static float GetPosY(this Transform tf)
	{
		return tf.position.y;
	}
	
	/// <summary>
	/// Lấy Vị trí Y trên hệ trục
	/// </summary>
	public static float GetLocalPosY(this Transform tf)
	{
		return tf.localPosition.y;
	}
	
	/// <summary>
	/// Any space other than World sets localPosition.
	/// </summary>
	public static void SetPosition(this Transform tf, Vector3 pos, Space space = Space.World)
	{
		if(space == Space.World)
		{
			tf.position = pos;
			return;
		}
		tf.localPosition = pos;
	}

	/// <summary>
	/// z is also overwritten, and defaults to 0 rather than keeping the current depth.
	/// </summary>
	public static void SetPosition(this Transform tf, float x, float y, float z = 0)
	{
		var pos = tf.position;
		pos.x = x;
		pos.y = y;
		pos.z = z;
		tf.position = pos;
	}

	public static void SetX(this Transform tf, float x)
	{
		var pos = tf.position;
		pos.x = x;
		tf.position = pos;
	}

	public static void SetY(this Transform tf, float y)
	{
		var pos = tf.position;
		pos.y = y;
		tf.position = pos;
	}

	public static void SetLocalPosition(this Transform tf, Vector3 pos)
	{
		tf.localPosition = pos;
	}

	public static void SetLocalY(this Transform tf, float y)
	{
		var pos = tf.localPosition;
		pos.y = y;
		tf.localPosition = pos;
	}
	
	public static void SetLocalZ(this Transform tf, float z)
	{
		var pos = tf.localPosition;
		pos.z = z;
		tf.localPosition = pos;
	}
	
	public static Vector3 GetScale(this Transform tf)
	{
		return tf.localScale;
	}
	
	public static float GetScaleX(this Transform tf)
	{
		return tf.localScale.x;
	}

	public static float GetScaleY(this Transform tf)
	{
		return tf.localScale.y;
	}

	/// <summary>
	/// Uniform scale on all three axes, z included.
	/// </summary>
	public static void SetScale(this Transform tf, float scale)
	{
		tf.localScale = Vector3.one * scale;
	}

	public static void SetScale(this Transform tf, Vector3 scale)
	{
		tf.localScale = scale;
	}

	/// <summary>
	/// z scale is fixed at 1.
	/// </summary>
	public static void SetScale(this Transform tf, float x, float y)
	{
		tf.localScale = new Vector3(x, y, 1);
	}

	public static Vector3 GetRotation(this Transform tf)
	{
		return tf.rotation.eulerAngles;
	}
	
	/// <summary>
	/// Self sets the local rotation; any other space sets the world rotation.
	/// </summary>
	public static void SetRotation(this Transform tf, Vector3 rot, Space space = Space.World)
	{
		if(space == Space.Self)
		{
			tf.localRotation = Quaternion.Euler(rot);
			return;
		}
		tf.rotation = Quaternion.Euler(rot);
	}
	
	/// <summary>
	/// Returns the z Euler angle from -180 up to, but not including, 180. eulerAngles gives 0 to
	/// 360, so 270 becomes -90 while 179 stays 179.
	/// </summary>
	public static float GetRotation2D(this Transform tf, Space space = Space.World)
	{
		var result = 0f;
		if(space == Space.Self)
		{
			result = tf.localRotation.eulerAngles.z;
		}
		else 
		{
		    result = tf.rotation.eulerAngles.z;
		}
		
		if(result >= 180f)
		{
			result -= 360f;
		}
		return result;
	}
	
	/// <summary>
	/// Replaces the whole rotation with a pure z rotation, dropping any x or y tilt.
	/// </summary>
	public static void SetRotation2D(this Transform tf, float rot, Space space = Space.World)
	{
		if(space == Space.Self)
		{
			tf.localRotation = Quaternion.Euler(Vector3.forward * rot);
			return;
		}
		tf.rotation = Quaternion.Euler(Vector3.forward * rot);
	}
}
