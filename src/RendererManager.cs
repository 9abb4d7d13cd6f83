/*
 * Applies the serialized sorting layer name and order to this object's Renderer once, in Awake.
 */
using UnityEngine;

//Rendererの順番を変えるスクリプト
public class RendererManager : MonoBehaviour
{
	public int order;
	public string sortingLayerName = "Default";

	void Awake()
	{
		this.GetComponent<Renderer>().sortingLayerName = sortingLayerName;
		this.GetComponent<Renderer>().sortingOrder = order;
	}
}
