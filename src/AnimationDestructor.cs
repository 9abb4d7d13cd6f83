using UnityEngine;

/*
	Animationが終わったら削除する
*/
public class AnimationDestructor : MonoBehaviour
{
	public GameObject		destructorTarget;

	// A flag that indicates whether Animation is playing
	private bool isPlaying;
	// ---------------------------------------
	// Called when the script is enabled.
	// ---------------------------------------
	void		Awake ()
	{
		if (this.GetComponent<Animation>() == null)
		{
			Object.Destroy(this);
			return ;
		}
		// With playAutomatically the clip is assumed already running, so a stopped state right
		// after counts as finished.
		isPlaying = this.GetComponent<Animation>().playAutomatically;

		// If no target is selected, this game object is destroyed.
		if (this.destructorTarget == null)
			destructorTarget = this.gameObject;
	}
	// ---------------------------------------
	// Called every frame.
	// ---------------------------------------
	void		Update ()
	{
		// Removes only this script if the Animation component is gone later, leaving the object in
		// place.
		if (this.GetComponent<Animation>() == null)
		{
			Object.Destroy(this);
			return ;
		}
		// When animation is not played even once yet
		if (!isPlaying)
			isPlaying = this.GetComponent<Animation>().isPlaying;

		// Deleting it when animation stops playing
		if (isPlaying && !this.GetComponent<Animation>().isPlaying && destructorTarget != null)
		{
			Object.Destroy(destructorTarget);
		}
	}
}
