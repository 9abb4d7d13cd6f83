/*
 * Caches assets loaded from Resources in static dictionaries, one per asset kind and keyed by
 * path, so repeated loads return the stored reference. Each kind has a blocking loader and a
 * coroutine that polls a ResourceRequest each frame and stores the result. The coroutine passes
 * the result to the callback only when both baseObj and the callback are non-null. Entries persist
 * across scenes until Clear.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

namespace VELBEVEX
{
	public class ResourceManager : MonoBehaviour
	{
		/// <summary>
		/// Failed loads are stored as null too, so a missing path keeps returning null until Clear.
		/// </summary>
		private static Dictionary<string, GameObject> loadedObjects = new Dictionary<string, GameObject>();
		private static Dictionary<string, Texture2D> loadedTextures = new Dictionary<string, Texture2D>();
		private static Dictionary<string, Sprite> loadedSprites = new Dictionary<string, Sprite>();
		/// <summary>
		/// Shared by every T passed to Load and LoadAsync; a path first cached as one
		/// ScriptableObject type yields null through the as T cast when requested as another.
		/// </summary>
		private static Dictionary<string, ScriptableObject> loadedScript = new Dictionary<string, ScriptableObject>();
		private static Dictionary<string, AnimatorOverrideController> loadedController = new Dictionary<string, AnimatorOverrideController>();
		public static T Load<T>(string path) where T : ScriptableObject
		{
			if(!loadedScript.ContainsKey(path))
				loadedScript.Add(path, Resources.Load<T>(path));

			return loadedScript[path] as T;
		}

		public static IEnumerator LoadAsync<T>(string path, GameObject baseObj, System.Action<T> loadedEvent) where T : ScriptableObject
		{
			if(!loadedScript.ContainsKey(path)) {
				ResourceRequest resReq = Resources.LoadAsync<T>(path);
				// Yields one frame per check until Unity reports the request done.
				while(! resReq.isDone)
					yield return null;
				// A failed or mismatched load stores null through the as cast.
				loadedScript.Add(path, (resReq.asset as T));
			}
			// Unity's overloaded null check treats a destroyed baseObj as null, so the callback is
			// skipped once that object is gone; a cached path calls back without yielding.
			if(baseObj != null && loadedEvent != null)
				loadedEvent(loadedScript[path] as T);
		}
		public static GameObject LoadObject(string path)
		{
			if(! loadedObjects.ContainsKey(path)) {
				loadedObjects.Add(path, Resources.Load<GameObject>(path));
			}
			return loadedObjects[path];
		}

		public static IEnumerator LoadObjectAsync(string path, GameObject baseObj, System.Action<GameObject> loadedEvent)
		{
			if(!loadedObjects.ContainsKey(path)) {
				ResourceRequest resReq = Resources.LoadAsync<GameObject>(path);
				while(! resReq.isDone)
					yield return null;
				loadedObjects.Add(path, (resReq.asset as GameObject));
			}
			if(baseObj != null && loadedEvent != null)
				loadedEvent(loadedObjects[path]);
		}
		public static Texture2D LoadTexture(string path)
		{
			if(! loadedTextures.ContainsKey(path)) {
				loadedTextures.Add(path, Resources.Load<Texture2D>(path));
			}
			return loadedTextures[path];
		}

		public static IEnumerator LoadTextureAsync(string path, GameObject baseObj, System.Action<Texture2D> loadedEvent)
		{
			if(!loadedTextures.ContainsKey(path)) {
				ResourceRequest resReq = Resources.LoadAsync<Texture2D>(path);
				while(! resReq.isDone)
					yield return null;
				loadedTextures.Add(path, (resReq.asset as Texture2D));
			}
			if(baseObj != null && loadedEvent != null)
				loadedEvent(loadedTextures[path]);
		}
		public static Sprite LoadSprite(string path)
		{
			if(! loadedSprites.ContainsKey(path)) {
				loadedSprites.Add(path, Resources.Load<Sprite>(path));
			}
			return loadedSprites[path];
		}

		/// <summary>
		/// With the default null arguments this only fills the cache.
		/// </summary>
		public static IEnumerator LoadSpriteAsync(string path, GameObject baseObj = null, System.Action<Sprite> loadedEvent = null)
		{
			if(!loadedSprites.ContainsKey(path)) {
				ResourceRequest resReq = Resources.LoadAsync<Sprite>(path);
				while(! resReq.isDone)
					yield return null;
				loadedSprites.Add(path, (resReq.asset as Sprite));
			}
			if(baseObj != null && loadedEvent != null)
				loadedEvent(loadedSprites[path]);
		}

		public static Sprite LoadSprites(string path, string spriteName, GameObject baseObj = null, System.Action<Sprite> loadedEvent = null)
		{
			// Key joins path and sprite name, e.g. Icons and star give Icons+star, and is stored
			// in the same dictionary as LoadSprite entries.
			string key = string.Format("{0}+{1}", path, spriteName);

			if(! loadedSprites.ContainsKey(key)) {
				// LoadAll runs only on a cache miss; a name with no match caches null.
				var sprites = Resources.LoadAll<Sprite>(path);
				loadedSprites.Add(key, System.Array.Find(sprites, sprite => sprite.name.Equals(spriteName)));
			}
			// Although this loader blocks, it still calls back immediately under the same baseObj
			// and callback check.
			if(baseObj != null && loadedEvent != null)
				loadedEvent(loadedSprites[key]);
			return loadedSprites[key];
		}
		public static AnimatorOverrideController LoadController(string path)
		{
			if(! loadedController.ContainsKey(path)) {
				loadedController.Add(path, Resources.Load<AnimatorOverrideController>(path));
			}
			return loadedController[path];
		}

		public static IEnumerator LoadControllerAsync(string path, GameObject baseObj, System.Action<AnimatorOverrideController> loadedEvent)
		{
			if(!loadedController.ContainsKey(path)) {
				ResourceRequest resReq = Resources.LoadAsync<AnimatorOverrideController>(path);
				while(! resReq.isDone)
					yield return null;
				loadedController.Add(path, (resReq.asset as AnimatorOverrideController));
			}
			if(baseObj != null && loadedEvent != null)
				loadedEvent(loadedController[path]);
		}
		public static void Clear()
		{
			// Drops cached references only; nothing is unloaded, and later calls go back to
			// Resources.
			loadedObjects.Clear();
			loadedTextures.Clear();
			loadedSprites.Clear();
			loadedScript.Clear();
			loadedController.Clear();
		}
	}
}
