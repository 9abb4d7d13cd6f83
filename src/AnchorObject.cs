/*
 * Snaps y to the top or bottom edge of the visible game area, keeping x and z, on Start and on
 * each ScreenManager.ChangeEvent while enabled.
 */
using UnityEngine;

public class AnchorObject : MonoBehaviour
{
	[SerializeField]
	private AnchorType anchorType;
	
	public enum AnchorType
	{
		None = -1,
		Top,
		Bottom
	}

	void Start()
	{
		OnChangeEvent();
	}
	
	void OnEnable() 
	{
		ScreenManager.ChangeEvent += this.OnChangeEvent;
	}

	void OnDisable() 
	{
		ScreenManager.ChangeEvent -= this.OnChangeEvent;
	}

	public void OnChangeEvent(bool isWide = true)
	{
		var pos = transform.position;
		pos = new Vector3(pos.x, 0, transform.position.z);

		// Visible height in game units: windowSize.x 16 at 1920x1080 gives 9, so Top sets y to
		// 4.5; None leaves y at 0.
		float screenHeightToGame = GameMaster.Config.windowSize.x / Screen.width * Screen.height;

		switch(anchorType)
		{
		case AnchorType.Top:
			pos.y = screenHeightToGame * 0.5f;
			break;

		case AnchorType.Bottom:
			pos.y = -screenHeightToGame * 0.5f;
			break;
		}
		transform.position = pos;
		transform.localScale = Vector3.one;
	}
}
