using UnityEngine;

[ExecuteInEditMode]
// This code snippet should be attached to your scene camera
public class LetterBoxSettings : MonoBehaviour 
{
	// Dimension of the local space that is supposed to be subdivided into local rects
	// Use the whole screen space by setting localRect to (0, 0, 1, 1)
	public Vector2 size;
	
	// This rect defines how to subdivide the given local space
	public Rect localRect = new Rect(0, 0, 1, 1);
	
	private Rect cameraRect = new Rect(0, 0, 0, 0);
	
	void Awake()
	{
		// size must have a nonzero y or the aspect divides by zero.
		float targetAspect = size.x / size.y;
		float aspectRatio = (float)Screen.width / (float)Screen.height;
		
		// Below 1 the screen is narrower than the target, so bars go top and bottom; e.g. target
		// 16:10 on a 4:3 screen gives about 0.83 height, centred with y about 0.08.
		float scaleAspect = aspectRatio / targetAspect;
		
		if (scaleAspect < 1)
		{
			cameraRect.x = 0;
			cameraRect.y = (1 - scaleAspect) * 0.5f;
			cameraRect.width = 1;
			cameraRect.height = scaleAspect;
		}
		else
		{
			// Wider screen: width shrinks to the inverse ratio and is centred horizontally,
			// leaving side bars.
			float a = 1 / scaleAspect;
			
			cameraRect.x = (1 - a) * 0.5f;
			cameraRect.y = 0;
			cameraRect.width = a;
			cameraRect.height = 1;
		}
		SetLocalRect(localRect);
	}
	public void SetLocalSize (Vector2 centerPos, Vector2 viewableSize)
	{
		// The 480 offset shifts centerPos.y before dividing by size.y, so positions are taken
		// relative to a point 480 units below the local origin.
		Rect newLocalRect = new Rect((centerPos.x - viewableSize.x * 0.5f) / size.x, (480f + centerPos.y - viewableSize.y * 0.5f) / size.y, viewableSize.x / size.x, viewableSize.y / size.y);
		SetLocalRect(newLocalRect);
	}
	public void SetLocalRect (Rect localRect)
	{
		// Maps localRect, given in 0..1 of the target area, into the letterboxed camera rect
		// computed in Awake.
		this.GetComponent<Camera>().rect = new Rect(cameraRect.x + cameraRect.width * localRect.x,
		                                            cameraRect.y + cameraRect.height * localRect.y,
		                                            cameraRect.width * localRect.width,
		                                            cameraRect.height * localRect.height);
		if (this.GetComponent<Camera>().orthographic)
		{
			this.GetComponent<Camera>().orthographicSize = size.y * localRect.height * 0.5f;
		}
		else
		{
			// Scales the current field of view rather than a stored base, so each call compounds
			// on the previous value.
			this.GetComponent<Camera>().fieldOfView = this.GetComponent<Camera>().fieldOfView * localRect.height;
		}
	}
}
