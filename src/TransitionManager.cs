/*
 * Fades blackImage over the screen with TweenData. FadeOut enables the image, disables any
 * EventSystem and tweens alpha up, ending at 1. FadeIn re-enables the EventSystem and tweens down
 * from 1, ending clear and hidden. A time of zero or less jumps to the end state and calls
 * endEvent at once.
 */
using UnityEngine;
using UnityEngine.UI;

public class TransitionManager : SingletonMonoBehaviour<TransitionManager>
{
	public Image blackImage;

	// Use this for initialization
	void Awake()
	{
		// The overlay stays off until FadeOut enables it; FadeIn turns it off again when done.
		blackImage.enabled = false;
	}

	public void FadeOut(float time, System.Action endEvent = null)
	{
		FadeOut(time, Color.black, endEvent);
	}
	public void FadeOut(float time, Color col, System.Action endEvent = null)
	{
		// Only the hue changes here; the current alpha is kept until the tween starts.
		col.a = blackImage.color.a;
		this.blackImage.color = col;
		GameObject eventSystem = GameObject.Find("EventSystem");
		if(eventSystem != null) 
			eventSystem.GetComponent<UnityEngine.EventSystems.EventSystem>().enabled = false; 
		blackImage.enabled = true;

		if(time > 0) {
			TweenData tweenData = new TweenData(this.gameObject, TweenType.EaseOutQuad, time, delegate(float val) {
				this.blackImage.color = new Color(col.r, col.g, col.b, val);
			});
			tweenData.Play(delegate(TweenData d) {
				col.a = 1;
				this.blackImage.color = col;
				if(endEvent != null)
					endEvent();
			});
		} else {
			col.a = 1;
			this.blackImage.color = col;
			if(endEvent != null)
				endEvent();
		}
	}
	public void FadeIn(float time, System.Action endEvent = null)
	{
		FadeIn(time, Color.black, endEvent);
	}
	public void FadeIn(float time, Color col, System.Action endEvent = null)
	{
		// Starts fully opaque in the given color, whatever the overlay showed before.
		col.a = 1;
		this.blackImage.color = col;
		GameObject eventSystem = GameObject.Find("EventSystem");
		if(eventSystem != null) 
			eventSystem.GetComponent<UnityEngine.EventSystems.EventSystem>().enabled = true;

		if(time > 0) {
			TweenData tweenData = new TweenData(this.gameObject, TweenType.EaseOutQuad, time, delegate(float val) {
				this.blackImage.color = new Color(col.r, col.g, col.b, 1 - val);
			});
			tweenData.Play(delegate(TweenData d) {
				this.blackImage.color = Color.clear;
				blackImage.enabled = false;
				if(endEvent != null)
					endEvent();
			});
		} else {
			this.blackImage.color = Color.clear;
			blackImage.enabled = false;
			if(endEvent != null)
				endEvent();
		}
	}
}
