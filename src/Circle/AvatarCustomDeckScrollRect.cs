/*
 * When a drag ends, snaps a horizontal deck carousel to the nearest child, lets a flick move one
 * deck further, and asks the custom avatar scene to step back, step forward or re-centre.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;

namespace Circle
{
	public class AvatarCustomDeckScrollRect : ScrollRect  
	{
		private bool dragFlag = false;

		public override void OnBeginDrag (PointerEventData eventData)
		{
			base.OnBeginDrag (eventData);
			dragFlag = true;
		}
		public override void OnDrag (PointerEventData eventData)
		{
			base.OnDrag (eventData);
		}
		public override void OnEndDrag (PointerEventData eventData)
		{
			int childSize = content.childCount;
			float Step = 1.0f;
			if (childSize > 2)
			{
				// Each child is one step of the normalized range. With 5 children, Step is 0.25,
				// so a position of 0.6 gives 0.6/0.25 = 2.4, which rounds to 2, so xPos is 0.5 and
				// the index is 2.
				Step = 1.0f/(childSize - 1);
			}
			float xPos = Mathf.Clamp01(Mathf.RoundToInt(horizontalNormalizedPosition / Step) * Step); 
			int prevDeckIndex = Mathf.RoundToInt(xPos*(childSize-1));

			if (gameObject.transform.root.gameObject.GetComponent<Avatar>().deckIndex == prevDeckIndex)
			{
				// If the snap lands on the current deck, a last-frame x movement of at least 3
				// shifts the index one deck against the drag direction. The clamps below keep the
				// index in range.
				if (Mathf.Abs(eventData.delta.x) >= 3.0f)
				{
					prevDeckIndex += (int)Mathf.Sign(-eventData.delta.x);
				}
			}
			if (prevDeckIndex < 0){
				prevDeckIndex = 0;
			}
			if (prevDeckIndex > (childSize - 1)){
				prevDeckIndex = (childSize - 1);
			}
			// A target below the current deck triggers ButtonDeckReview and a higher one triggers
			// ButtonDeckNext. An unchanged index only calls SetDeckMove.
			if (gameObject.transform.root.gameObject.GetComponent<Avatar>().deckIndex != prevDeckIndex)
			{
				if (gameObject.transform.root.gameObject.GetComponent<Avatar>().deckIndex > prevDeckIndex)
				{
					gameObject.transform.root.gameObject.GetComponent<Avatar>().objAvatarScene[(int)eAvatarScene.Custom].GetComponent<AvatarSceneCustom>().ButtonDeckReview();
				}
				else
				{
					gameObject.transform.root.gameObject.GetComponent<Avatar>().objAvatarScene[(int)eAvatarScene.Custom].GetComponent<AvatarSceneCustom>().ButtonDeckNext();
				}
			}
			else
			{
				gameObject.transform.root.gameObject.GetComponent<Avatar>().objAvatarScene[(int)eAvatarScene.Custom].GetComponent<AvatarSceneCustom>().SetDeckMove();
			}

			dragFlag = false;
		}

		public bool GetOnDrag()
		{
			return dragFlag;
		}

		// Use this for initialization
		void Start () 
		{
		}
		// Update is called once per frame
		void Update () 
		{
		}
	}
}
