// Stand-in for the Unity engine's player loop: the host's part calls it to register and load scenes,
// make prefabs, press mouse buttons and advance the scene step by step. Messages are found by name,
// as the engine finds them; 2D triggers are plain axis-aligned boxes. No rendering.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
	public static class Engine
	{
		internal static readonly List<GameObject> objects = new List<GameObject>();
		internal static readonly List<GameObject> destroyAtEndOfFrame = new List<GameObject>();
		static readonly Dictionary<string, Action> scenes = new Dictionary<string, Action>();
		static readonly Dictionary<(Type, string, bool), MethodInfo> methods = new Dictionary<(Type, string, bool), MethodInfo>();
		static HashSet<(BoxCollider2D, BoxCollider2D)> touching = new HashSet<(BoxCollider2D, BoxCollider2D)>();
		internal static int pressedButton = -1;
		static GameObject pressedOn;

		// Registers the code that builds a scene, so that Application.LoadLevel(name) can load it.
		public static void RegisterScene(string name, Action build) { scenes[name] = build; }

		// A prefab is an asset: it and its children are kept out of the scene until instantiated.
		public static GameObject CreatePrefab(string name)
		{
			GameObject prefab = new GameObject(name);
			prefab.prefab = true;
			return prefab;
		}

		// Presses a mouse button over an object during the next step.
		public static void Press(int button, GameObject under)
		{
			pressedButton = button;
			pressedOn = under;
		}

		// Advances the scene by one step: pending Starts, FixedUpdate, triggers, mouse, Update, Destroys.
		public static void Step(float deltaTime)
		{
			Time.deltaTime = deltaTime;
			List<MonoBehaviour> toStart;
			while ((toStart = Running().Where(b => !b.started).ToList()).Count > 0) {
				foreach (MonoBehaviour b in toStart) {
					b.started = true;
					Call(b, "Start");
				}
			}
			if (Application.isPlaying) {
				foreach (MonoBehaviour b in Running().ToList()) Call(b, "FixedUpdate");
				Triggers();
			}
			if (pressedOn != null && pressedOn.Live) {
				pressedOn.SendMessage("OnMouseOver", SendMessageOptions.DontRequireReceiver);
			}
			foreach (MonoBehaviour b in Running().ToList()) Call(b, "Update");
			pressedButton = -1;
			pressedOn = null;
			foreach (GameObject g in destroyAtEndOfFrame.ToList()) DestroyNow(g);
			destroyAtEndOfFrame.Clear();
		}

		internal static IEnumerable<GameObject> SceneObjects()
		{
			return objects.Where(g => g.Live);
		}

		// In edit mode only [ExecuteInEditMode] behaviours run.
		static IEnumerable<MonoBehaviour> Running()
		{
			return SceneObjects().SelectMany(g => g.components.OfType<MonoBehaviour>())
				.Where(b => b.enabled && (Application.isPlaying || b.GetType().IsDefined(typeof(ExecuteInEditMode), true)));
		}

		static void Call(MonoBehaviour b, string methodName)
		{
			if (b.gameObject.Live) Invoke(b, methodName, null, false);
		}

		// The most derived declaration wins, at any access level.
		static bool Invoke(MonoBehaviour b, string methodName, object value, bool hasValue)
		{
			var key = (b.GetType(), methodName, hasValue);
			if (!methods.TryGetValue(key, out MethodInfo method)) {
				for (Type t = b.GetType(); method == null && t != typeof(MonoBehaviour); t = t.BaseType) {
					method = t.GetMethods(BindingFlags.DeclaredOnly | BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic)
						.Where(m => m.Name == methodName).OrderBy(m => m.GetParameters().Length == (hasValue ? 1 : 0) ? 0 : 1).FirstOrDefault();
				}
				methods[key] = method;
			}
			if (method == null) return false;
			ParameterInfo[] parameters = method.GetParameters();
			object[] args = parameters.Length == 0 ? null
				: new object[] { hasValue ? value : parameters[0].HasDefaultValue ? parameters[0].DefaultValue : null };
			try {
				method.Invoke(b, args);
			} catch (TargetInvocationException e) {
				// As in the engine, an exception in a script is logged and the game goes on.
				Debug.LogError(e.InnerException);
			}
			return true;
		}

		internal static void Send(GameObject target, string methodName, object value, bool hasValue, SendMessageOptions options)
		{
			if (!target.Live) return;
			bool received = false;
			foreach (MonoBehaviour b in target.components.OfType<MonoBehaviour>().ToList()) {
				received |= Invoke(b, methodName, value, hasValue);
			}
			if (!received && options == SendMessageOptions.RequireReceiver) {
				Debug.LogError("SendMessage " + methodName + " has no receiver!");
			}
		}

		// Boxes that overlap or touch send OnTriggerEnter2D to both objects, and OnTriggerExit2D once apart.
		static void Triggers()
		{
			BoxCollider2D[] colliders = SceneObjects().SelectMany(g => g.components.OfType<BoxCollider2D>()).Where(c => c.enabled).ToArray();
			var now = new List<(BoxCollider2D, BoxCollider2D)>();
			for (int i = 0; i < colliders.Length; i++) {
				for (int j = i + 1; j < colliders.Length; j++) {
					if (Touch(colliders[i], colliders[j])) now.Add((colliders[i], colliders[j]));
				}
			}
			var before = touching;
			touching = new HashSet<(BoxCollider2D, BoxCollider2D)>(now);
			foreach (var (a, b) in now.Where(p => !before.Contains(p))) Trigger("OnTriggerEnter2D", a, b);
			foreach (var (a, b) in before.Where(p => !touching.Contains(p) && p.Item1 != null && p.Item2 != null)) Trigger("OnTriggerExit2D", a, b);
		}

		static void Trigger(string message, BoxCollider2D a, BoxCollider2D b)
		{
			Send(a.gameObject, message, b, true, SendMessageOptions.DontRequireReceiver);
			Send(b.gameObject, message, a, true, SendMessageOptions.DontRequireReceiver);
		}

		static bool Touch(BoxCollider2D a, BoxCollider2D b)
		{
			Vector3 d = a.transform.position - b.transform.position;
			return Mathf.Abs(d.x) <= (a.size.x + b.size.x) / 2 && Mathf.Abs(d.y) <= (a.size.y + b.size.y) / 2;
		}

		internal static void DestroyNow(GameObject g)
		{
			if (g.destroyed) return;
			foreach (Transform child in g.transform.children.ToList()) DestroyNow(child.gameObject);
			g.destroyed = true;
			foreach (Component c in g.components) c.destroyed = true;
			if (g.transform.parentTransform != null) g.transform.parentTransform.children.Remove(g.transform);
			objects.Remove(g);
		}

		// Replaces the scene, prefabs included, with the one registered under the name.
		internal static void LoadScene(string name)
		{
			if (!scenes.ContainsKey(name)) {
				Debug.LogError("Level '" + name + "' couldn't be loaded because it has not been added to the build settings.");
				return;
			}
			foreach (GameObject g in objects.ToList()) DestroyNow(g);
			destroyAtEndOfFrame.Clear();
			touching.Clear();
			Application.loadedLevelName = name;
			Debug.Log("Loaded scene " + name);
			scenes[name]();
		}

		// Copies an object and its children; fields that point into the original's hierarchy point
		// into the copy's. Script fields are copied where the engine would save them.
		internal static GameObject Copy(GameObject original)
		{
			var map = new Dictionary<Object, Object>();
			GameObject copy = CopyHierarchy(original, null, map);
			copy.name = original.name + "(Clone)";
			foreach (var pair in map.Where(p => p.Key is Component && !(p.Key is Transform))) {
				for (Type t = pair.Key.GetType(); t != typeof(Component); t = t.BaseType) {
					foreach (FieldInfo f in t.GetFields(BindingFlags.DeclaredOnly | BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic)) {
						if (f.IsDefined(typeof(NonSerializedAttribute)) || !(f.IsPublic || t.Assembly == typeof(Engine).Assembly || f.IsDefined(typeof(SerializeField)))) continue;
						object value = f.GetValue(pair.Key);
						f.SetValue(pair.Value, value is Object o && map.ContainsKey(o) ? map[o] : value);
					}
				}
			}
			return copy;
		}

		static GameObject CopyHierarchy(GameObject original, Transform parent, Dictionary<Object, Object> map)
		{
			GameObject copy = new GameObject(original.name) { tag = original.tag, activeSelf = original.activeSelf };
			map[original] = copy;
			map[original.transform] = copy.transform;
			foreach (Component c in original.components.Where(c => !(c is Transform))) {
				map[c] = copy.Attach((Component)Activator.CreateInstance(c.GetType(), true));
			}
			if (parent != null) {
				copy.transform.parentTransform = parent;
				parent.children.Add(copy.transform);
			}
			copy.transform.localPosition = original.transform.localPosition;
			copy.transform.localRotation = original.transform.localRotation;
			foreach (Transform child in original.transform.children) CopyHierarchy(child.gameObject, copy.transform, map);
			return copy;
		}
	}
}
