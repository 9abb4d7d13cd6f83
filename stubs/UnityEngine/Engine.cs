// Stand-in for the Unity player loop: the live objects, the messages (Awake, OnEnable, Start,
// Update, LateUpdate, OnGUI, OnDisable, OnDestroy, OnApplicationPause), coroutines and destruction at
// the end of the frame. Engine.Step(delta) runs one frame; the player and the tests call it.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public static class Engine
    {
        static readonly List<GameObject> objects = new List<GameObject>();
        static readonly List<Object> destroyQueue = new List<Object>();
        internal static readonly List<Coroutine> coroutines = new List<Coroutine>();
        static string pendingScene;

        /// <summary>Builds a scene by name: the player's scene table sets it.</summary>
        public static Action<string> SceneBuilder;

        /// <summary>Frames run so far (Time.frameCount).</summary>
        public static int Frame { get; private set; }

        /// <summary>Makes an asset (a prefab): its components get no messages until it is instantiated.</summary>
        public static GameObject NewAsset(string name)
        {
            var asset = new GameObject(name, true);
            asset.isAsset = true;
            return asset;
        }

        internal static bool IsLive(GameObject go) { return !go.destroyed && !go.transform.root.gameObject.isAsset && objects.Contains(go.transform.root.gameObject); }

        internal static IEnumerable<GameObject> AllObjects() { return objects.ToList().SelectMany(Tree).Where(g => !g.destroyed && !g.transform.root.gameObject.isAsset).Distinct(); }

        static IEnumerable<GameObject> Tree(GameObject go)
        {
            yield return go;
            foreach (Transform child in go.transform)
                foreach (var sub in Tree(child.gameObject))
                    yield return sub;
        }

        internal static void Register(GameObject go)
        {
            if (!objects.Contains(go))
                objects.Add(go);
            if (!go.isAsset)
                Wake(go);
        }

        static void Wake(GameObject go)
        {
            foreach (var sub in Tree(go).ToList())
            {
                if (!sub.activeInHierarchy)
                    continue;
                foreach (var behaviour in sub.components.OfType<MonoBehaviour>().ToList())
                    Activate(behaviour);
            }
        }

        internal static void Added(Component component)
        {
            var behaviour = component as MonoBehaviour;
            if (behaviour != null && IsLive(component.gameObject) && component.gameObject.activeInHierarchy)
                Activate(behaviour);
        }

        static void Activate(MonoBehaviour behaviour)
        {
            if (!behaviour.awoken)
            {
                behaviour.awoken = true;
                behaviour.CallMessage("Awake", null);
            }
            if (behaviour.enabled && !behaviour.onEnabled && !behaviour.destroyed && behaviour.gameObject.activeInHierarchy)
            {
                behaviour.onEnabled = true;
                behaviour.CallMessage("OnEnable", null);
            }
        }

        static void Deactivate(MonoBehaviour behaviour)
        {
            if (!behaviour.onEnabled)
                return;
            behaviour.onEnabled = false;
            behaviour.CallMessage("OnDisable", null);
        }

        internal static Dictionary<GameObject, bool> ActiveStates(GameObject go)
        {
            return Tree(go).ToDictionary(g => g, g => g.activeInHierarchy);
        }

        internal static void ActiveChanged(GameObject go, Dictionary<GameObject, bool> before)
        {
            if (!IsLive(go))
                return;
            foreach (var pair in before)
            {
                bool now = pair.Key.activeInHierarchy;
                if (now == pair.Value)
                    continue;
                if (!now)
                    foreach (var animator in pair.Key.components.OfType<Animator>())
                        animator.Rebind();
                foreach (var behaviour in pair.Key.components.OfType<MonoBehaviour>().ToList())
                {
                    if (now)
                        Activate(behaviour);
                    else
                    {
                        Deactivate(behaviour);
                        behaviour.StopAllCoroutines();
                    }
                }
            }
        }

        internal static void EnabledChanged(Behaviour component)
        {
            var behaviour = component as MonoBehaviour;
            if (behaviour == null || !IsLive(component.gameObject) || !component.gameObject.activeInHierarchy)
                return;
            if (behaviour.enabled)
                Activate(behaviour);
            else
                Deactivate(behaviour);
        }

        internal static void QueueDestroy(Object obj)
        {
            if (!destroyQueue.Contains(obj))
                destroyQueue.Add(obj);
        }

        internal static void DestroyNow(Object obj)
        {
            if (ReferenceEquals(obj, null) || obj.destroyed)
                return;
            var go = obj as GameObject;
            if (go != null)
            {
                foreach (var sub in Tree(go).ToList())
                {
                    foreach (var component in sub.components.ToList())
                        DestroyComponent(component);
                    sub.destroyed = true;
                    objects.Remove(sub);
                }
                go.transform.SetParent(null, false);
                return;
            }
            var single = obj as Component;
            if (single != null)
            {
                DestroyComponent(single);
                single.gameObject.components.Remove(single);
                return;
            }
            obj.destroyed = true;
        }

        static void DestroyComponent(Component component)
        {
            var behaviour = component as MonoBehaviour;
            if (behaviour != null && !behaviour.destroyed)
            {
                Deactivate(behaviour);
                behaviour.StopAllCoroutines();
                if (behaviour.awoken)
                    behaviour.CallMessage("OnDestroy", null);
            }
            component.destroyed = true;
        }

        /// <summary>Runs one frame of the given length in seconds.</summary>
        public static void Step(float delta)
        {
            Frame++;
            Time.Advance(delta);
            var live = AllObjects().Where(g => g.activeInHierarchy).SelectMany(g => g.components.OfType<MonoBehaviour>()).ToList();
            foreach (var behaviour in live)
            {
                if (Runs(behaviour) && !behaviour.started)
                {
                    behaviour.started = true;
                    behaviour.CallMessage("Start", null);
                }
            }
            foreach (var behaviour in live)
                if (Runs(behaviour) && behaviour.started)
                    behaviour.CallMessage("Update", null);
            RunCoroutines(false);
            foreach (var ticking in AllObjects().Where(g => g.activeInHierarchy).SelectMany(g => g.components.OfType<ITicking>()).ToList())
                if (!(ticking is Behaviour) || ((Behaviour)ticking).enabled)
                    ticking.Tick(Time.deltaTime);
            foreach (var behaviour in live)
                if (Runs(behaviour) && behaviour.started)
                    behaviour.CallMessage("LateUpdate", null);
            // Each frame sends OnGUI just once here. Unity sends it at least twice per frame
            // (layout and repaint) and again for input events. So a label drawn in OnGUI shows up
            // once per Step.
            foreach (var behaviour in live)
                if (Runs(behaviour) && behaviour.started)
                    behaviour.CallMessage("OnGUI", null);
            RunCoroutines(true);
            while (destroyQueue.Count > 0)
            {
                var obj = destroyQueue[0];
                destroyQueue.RemoveAt(0);
                DestroyNow(obj);
            }
            if (pendingScene != null)
            {
                var scene = pendingScene;
                pendingScene = null;
                BuildScene(scene);
            }
        }

        static bool Runs(MonoBehaviour behaviour) { return !behaviour.destroyed && behaviour.enabled && behaviour.gameObject.activeInHierarchy; }

        static void RunCoroutines(bool endOfFrame)
        {
            foreach (var routine in coroutines.ToList())
            {
                if (routine.done)
                    continue;
                if (routine.owner == null || !routine.owner.gameObject.activeInHierarchy)
                {
                    routine.done = true;
                    continue;
                }
                if (routine.Ready(endOfFrame))
                    routine.Advance();
            }
            coroutines.RemoveAll(r => r.done);
        }

        /// <summary>Sends OnApplicationPause to every live behaviour.</summary>
        public static void Pause(bool paused)
        {
            foreach (var behaviour in AllObjects().SelectMany(g => g.components.OfType<MonoBehaviour>()).ToList())
                behaviour.CallMessage("OnApplicationPause", paused);
        }

        internal static void LoadScene(string name) { pendingScene = name; }

        /// <summary>Destroys what is not kept across loads and builds the named scene.</summary>
        public static void BuildScene(string name)
        {
            foreach (var root in objects.Where(g => g.transform.parent == null && !g.keepOnLoad).ToList())
                DestroyNow(root);
            SceneManagement.SceneManager.current = name;
            if (SceneBuilder == null)
                throw new InvalidOperationException("no scene table: set Engine.SceneBuilder");
            SceneBuilder(name);
        }

        /// <summary>Destroys every object, for a fresh start.</summary>
        public static void Reset()
        {
            foreach (var root in objects.Where(g => g.transform.parent == null).ToList())
                DestroyNow(root);
            objects.Clear();
            destroyQueue.Clear();
            coroutines.Clear();
            pendingScene = null;
            Time.timeScale = 1f;
        }
    }
}
