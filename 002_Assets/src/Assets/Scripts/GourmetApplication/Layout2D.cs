// The game's own base of a screen-fixed UI part: SetPoint places it at a point of a camera's view, SetScale fits its size to the screen's width.
using UnityEngine;

public class Layout2D : MonoBehaviour
{
	// The screen the UI was laid out for (640x960): narrower screens shrink the parts.
	const float DesignAspect = 640f / 960f;

	// Where the part sits in the camera's view (0..1 from the lower left) and how far from there, in world units.
	public Vector2 viewportPoint = new Vector2(0.5f, 0.5f);
	public Vector2 offset = Vector2.zero;

	protected Transform myTransform;
	private Vector3 baseScale = Vector3.one;

	protected virtual void Awake()
	{
		myTransform = transform;
		baseScale = myTransform.localScale;
	}

	public void SetPoint(Camera cam)
	{
		if (cam == null)
		{
			return;
		}
		Vector3 pos = cam.ViewportToWorldPoint(new Vector3(viewportPoint.x, viewportPoint.y, 0f));
		pos.x += offset.x;
		pos.y += offset.y;
		pos.z = myTransform.position.z;
		myTransform.position = pos;
	}

	public void SetScale()
	{
		myTransform.localScale = baseScale * ScreenFit();
	}

	public float GetScale()
	{
		return baseScale.x * ScreenFit();
	}

	private static float ScreenFit()
	{
		float aspect = (float)Screen.width / (float)Screen.height;
		return aspect < DesignAspect ? aspect / DesignAspect : 1f;
	}
}
