/*
 * Declares an empty MonoBehaviour component with no behaviour of its own.
 */
using UnityEngine;

namespace Prime31
{
	public class StoreKitEventListener : MonoBehaviour
	{

	}
}
