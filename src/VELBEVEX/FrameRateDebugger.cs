/*
 * Declares two Unity components; only FrameRateManager holds any data.
 */
namespace VELBEVEX
{
	using UnityEngine;

	public class DebugView : MonoBehaviour
	{

	}

	public class FrameRateManager : MonoBehaviour	
	{
		/// <summary>
		/// Rect arguments are x, y, width, height: origin, 75 by 25.
		/// </summary>
		public Rect viewRect = new Rect(0f, 0f, 75f, 25f);					
	}
}
