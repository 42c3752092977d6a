// Stand-in for the Unity engine's player loop: the scene's objects, the lifecycle messages (Awake,
// OnEnable, Start, FixedUpdate, Update, LateUpdate, OnDisable, OnDestroy), coroutines, Invoke,
// Instantiate's copy, scene loads and simulated time. The host (the example, or a test) builds a scene
// with Build, registers scene builders with SceneManager.Register and runs frames with Step or Run.
using System;
using System.Collections;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Threading;
using UnityEngine.SceneManagement;

namespace UnityEngine
{
	public static class EngineHost
	{
		public const float FrameTime = 0.02f;

		static readonly List<GameObject> objects = new List<GameObject>();
		static readonly List<Coroutine> coroutines = new List<Coroutine>();
		static readonly List<(MonoBehaviour owner, string method, float at)> invokes = new List<(MonoBehaviour, string, float)>();
		static readonly Dictionary<(Type, string), MethodInfo> methods = new Dictionary<(Type, string), MethodInfo>();
		static MainThreadContext context;
		static int building;
		static int ioInFlight;
		internal static string pendingScene;

		/// <summary>Starts a fresh engine: no objects, time 0, the given persistentDataPath.</summary>
		public static void Reset(string persistentDataPath)
		{
			foreach (GameObject go in objects)
			{
				go.destroyed = true;
				foreach (Component c in go.components) c.destroyed = true;
			}
			objects.Clear();
			coroutines.Clear();
			invokes.Clear();
			Physics.contacts.Clear();
			SceneManager.builders.Clear();
			pendingScene = null;
			Time.Reset();
			Application.persistentDataPath = persistentDataPath;
			System.IO.Directory.CreateDirectory(persistentDataPath);
			Application.quitRequested = false;
			PlayerPrefs.Reload();
			RenderSettings.skybox = null;
			context = new MainThreadContext();
			SynchronizationContext.SetSynchronizationContext(context);
		}

		/// <summary>Saves what Unity saves when the player quits.</summary>
		public static void Shutdown() { PlayerPrefs.Save(); }

		/// <summary>Builds a scene; Awake and OnEnable run once the whole scene stands, as on a load.</summary>
		public static void Build(Action builder)
		{
			int first = objects.Count;
			building++;
			try { builder(); }
			finally { building--; }
			foreach (GameObject go in objects.Skip(first).ToArray())
				foreach (Component c in go.components.ToArray()) Activate(c);
		}

		/// <summary>Runs frames for the given simulated seconds.</summary>
		public static void Run(float seconds, Action beforeFrame = null)
		{
			int frames = Mathf.Max(1, (int)Math.Round(seconds / FrameTime));
			for (int i = 0; i < frames && !Application.quitRequested; i++)
			{
				if (beforeFrame != null) beforeFrame();
				Step();
			}
		}

		/// <summary>One frame of the player loop.</summary>
		public static void Step()
		{
			if (ioInFlight > 0) Thread.Sleep((int)(FrameTime * 1000));
			if (pendingScene != null) LoadPendingScene();
			// Each frame advances simulated time by exactly FrameTime times timeScale, however
			// long the frame took in real time, whereas Unity measures each frame.
			Time.Advance(FrameTime);
			context.Drain();
			ForEachBehaviour(c => { if (!c.started) { c.started = true; Call(c, "Start"); } });
			if (Time.timeScale > 0f)
			{
				// Exactly one FixedUpdate and one physics step of fixedDeltaTime times timeScale
				// run per frame, whereas Unity runs as many unscaled fixed steps as scaled time
				// has built up, which may be none or several.
				ForEachBehaviour(c => Call(c, "FixedUpdate"));
				Physics.Step(Time.fixedDeltaTime * Time.timeScale);
			}
			ForEachBehaviour(c => Call(c, "Update"));
			RunInvokes();
			RunCoroutines();
			ForEachBehaviour(c => Call(c, "LateUpdate"));
		}

		internal static void BeginIO() { Interlocked.Increment(ref ioInFlight); }
		internal static void EndIO() { Interlocked.Decrement(ref ioInFlight); }

		internal static void Register(GameObject go) { objects.Add(go); }

		internal static IEnumerable<Component> FindAll(Type type)
		{
			return objects.Where(go => go.activeInHierarchy)
				.SelectMany(go => go.components)
				.Where(c => type.IsInstanceOfType(c) && !c.destroyed)
				.ToList();
		}

		static void ForEachBehaviour(Action<Behaviour> action)
		{
			foreach (GameObject go in objects.ToArray())
			{
				if (!go.activeInHierarchy) continue;
				foreach (Component c in go.components.ToArray())
					if (c is Behaviour b && Live(b)) action(b);
			}
		}

		static bool Live(Behaviour b) { return !b.destroyed && b.enabled && b.enableCalled && b.gameObject.activeInHierarchy; }

		internal static void Activate(Component c)
		{
			if (building > 0 || c.destroyed || !c.gameObject.activeInHierarchy) return;
			if (!c.awoken)
			{
				c.awoken = true;
				Call(c, "Awake");
			}
			if (c is Behaviour b && b.enabled && !b.enableCalled && !b.destroyed && b.gameObject.activeInHierarchy)
			{
				b.enableCalled = true;
				Call(c, "OnEnable");
			}
		}

		internal static void Deactivate(Component c)
		{
			if (!c.enableCalled) return;
			c.enableCalled = false;
			Call(c, "OnDisable");
		}

		internal static void ActivationChanged(GameObject go, bool nowActive)
		{
			if (go.activeInHierarchy != nowActive) return;
			foreach (Component c in go.components.ToArray())
			{
				if (nowActive) Activate(c); else Deactivate(c);
			}
			foreach (Transform child in go.transform.children.ToArray())
				if (child.gameObject.activeSelf) ActivationChanged(child.gameObject, nowActive);
		}

		internal static void DestroyGameObject(GameObject go)
		{
			if (go.destroyed) return;
			foreach (Transform child in go.transform.children.ToArray()) DestroyGameObject(child.gameObject);
			foreach (Component c in go.components.ToArray()) DestroyComponent(c);
			go.destroyed = true;
			objects.Remove(go);
			if (go.transform.parent != null) go.transform.parent.children.Remove(go.transform);
		}

		internal static void DestroyComponent(Component c)
		{
			if (c.destroyed) return;
			Deactivate(c);
			if (c.awoken) Call(c, "OnDestroy");
			c.destroyed = true;
			c.gameObject.components.Remove(c);
		}

		static void LoadPendingScene()
		{
			string sceneName = pendingScene;
			pendingScene = null;
			foreach (GameObject go in objects.Where(o => o.transform.parent == null && !o.persistent).ToArray())
				DestroyGameObject(go);
			Physics.contacts.Clear();
			Time.timeSinceLevelLoad = 0f;
			Action builder;
			if (SceneManager.builders.TryGetValue(sceneName, out builder)) Build(builder);
			else Debug.LogError("Scene '" + sceneName + "' couldn't be loaded because it has not been added to the build settings");
		}

		// Copies a hierarchy with its components' serialized fields; references into the copied
		// hierarchy are pointed at the copy.
		internal static GameObject Clone(GameObject source, Action<Transform> place)
		{
			var map = new Dictionary<Object, Object>();
			var pairs = new List<(Component from, Component to)>();
			building++;
			GameObject root;
			try
			{
				root = CopyTree(source, null, map, pairs);
				if (place != null) place(root.transform);
				foreach (var (from, to) in pairs)
					foreach (FieldInfo field in SerializedFields(from.GetType()))
						field.SetValue(to, Remap(field.GetValue(from), map));
			}
			finally { building--; }
			if (root.activeInHierarchy) ActivationChanged(root, true);
			return root;
		}

		static GameObject CopyTree(GameObject source, Transform parent, Dictionary<Object, Object> map, List<(Component, Component)> pairs)
		{
			GameObject copy = new GameObject(parent == null ? source.name + "(Clone)" : source.name);
			copy.tag = source.tag;
			copy.SetActive(source.activeSelf);
			copy.transform.SetParent(parent, false);
			copy.transform.localPosition = source.transform.localPosition;
			copy.transform.localRotation = source.transform.localRotation;
			map[source] = copy;
			map[source.transform] = copy.transform;
			foreach (Component c in source.components.Where(c => !(c is Transform)))
			{
				Component n = (Component)Activator.CreateInstance(c.GetType());
				n.gameObject = copy;
				copy.components.Add(n);
				map[c] = n;
				pairs.Add((c, n));
			}
			foreach (Transform child in source.transform.children) CopyTree(child.gameObject, copy.transform, map, pairs);
			return copy;
		}

		static IEnumerable<FieldInfo> SerializedFields(Type type)
		{
			for (Type t = type; t != null && t != typeof(Component); t = t.BaseType)
				foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
					if (f.IsPublic || f.IsDefined(typeof(SerializeField))) yield return f;
		}

		static object Remap(object value, Dictionary<Object, Object> map)
		{
			if (value is Object o) return map.TryGetValue(o, out Object mapped) ? mapped : o;
			if (value is Array array)
			{
				Array copy = (Array)array.Clone();
				for (int i = 0; i < copy.Length; i++) copy.SetValue(Remap(copy.GetValue(i), map), i);
				return copy;
			}
			if (value is IList list && value.GetType().IsGenericType)
			{
				IList copy = (IList)Activator.CreateInstance(value.GetType());
				foreach (object item in list) copy.Add(Remap(item, map));
				return copy;
			}
			// Any other reference, such as an instance of a serializable class, ends up shared by
			// the original and the copy, whereas Unity's Instantiate gives the copy its own.
			return value;
		}

		internal static void Call(Component c, string name)
		{
			MethodInfo method = Lookup(c.GetType(), name);
			// A Start or other message written as an iterator returning IEnumerator is invoked
			// here, but the returned iterator is dropped, so its body never runs, whereas Unity
			// runs such a Start as a coroutine.
			if (method != null) Call(c, method, null);
		}

		internal static void Call(Component c, MethodInfo method, object[] args)
		{
			try { method.Invoke(c, args); }
			catch (TargetInvocationException e) { Debug.LogException(e.InnerException); }
		}

		static MethodInfo Lookup(Type type, string name)
		{
			MethodInfo method;
			if (methods.TryGetValue((type, name), out method)) return method;
			for (Type t = type; t != null && method == null; t = t.BaseType)
				method = t.GetMethod(name, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly, null, Type.EmptyTypes, null);
			methods[(type, name)] = method;
			return method;
		}

		internal static MethodInfo FindMessage(Type type, string name, object value)
		{
			for (Type t = type; t != null; t = t.BaseType)
			{
				MethodInfo found = t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)
					.Where(m => m.Name == name)
					.FirstOrDefault(m => m.GetParameters().Length == 0 ||
						(m.GetParameters().Length == 1 && value != null && m.GetParameters()[0].ParameterType.IsInstanceOfType(value)));
				if (found != null) return found;
			}
			return null;
		}

		internal static void Invoke(MonoBehaviour owner, string method, float time)
		{
			invokes.Add((owner, method, Time.time + time));
		}

		static void RunInvokes()
		{
			foreach (var due in invokes.Where(i => i.at <= Time.time).ToArray())
			{
				invokes.Remove(due);
				if (due.owner == null) continue;
				MethodInfo method = Lookup(due.owner.GetType(), due.method);
				if (method == null) Debug.LogError("Trying to Invoke method: " + due.owner.GetType().Name + "." + due.method + " couldn't be called.");
				else Call(due.owner, method, null);
			}
		}

		internal static Coroutine StartCoroutine(MonoBehaviour owner, IEnumerator routine)
		{
			var co = new Coroutine { owner = owner };
			co.stack.Push(routine);
			if (Advance(co)) coroutines.Add(co);
			return co;
		}

		static void RunCoroutines()
		{
			foreach (Coroutine co in coroutines.ToArray())
			{
				if (co.owner == null || !co.owner.gameObject.activeInHierarchy) { coroutines.Remove(co); continue; }
				if (co.lastFrame == Time.frameCount) continue;
				if (co.waitingFor is WaitForSeconds && Time.time < co.resumeAt) continue;
				if (co.waitingFor is WWW www && !www.isDone) continue;
				if (!Advance(co)) coroutines.Remove(co);
			}
		}

		// Runs the coroutine to its next yield; false once it has ended.
		static bool Advance(Coroutine co)
		{
			co.lastFrame = Time.frameCount;
			while (co.stack.Count > 0)
			{
				IEnumerator top = co.stack.Peek();
				bool moved;
				try { moved = top.MoveNext(); }
				catch (Exception e) { Debug.LogException(e); return false; }
				if (!moved) { co.stack.Pop(); continue; }
				co.waitingFor = top.Current;
				if (top.Current is IEnumerator nested) { co.stack.Push(nested); continue; }
				if (top.Current is WaitForSeconds wait) co.resumeAt = Time.time + wait.seconds;
				// Any other yielded value, including a Coroutine from StartCoroutine, waits just
				// one frame, whereas Unity waits until a yielded Coroutine has finished.
				return true;
			}
			return false;
		}

		// The main thread's SynchronizationContext: work posted from other threads runs at the start of
		// the next frame.
		sealed class MainThreadContext : SynchronizationContext
		{
			readonly ConcurrentQueue<(SendOrPostCallback, object)> queue = new ConcurrentQueue<(SendOrPostCallback, object)>();

			/// <summary>
			/// Send is not overridden, so the base SynchronizationContext runs the callback at once
			/// on the calling thread, whereas Unity's context runs it on the main thread and blocks
			/// the caller until it is done.
			/// </summary>
			public override void Post(SendOrPostCallback d, object state) { queue.Enqueue((d, state)); }

			public void Drain()
			{
				int count = queue.Count;
				for (int i = 0; i < count && queue.TryDequeue(out var work); i++)
				{
					try { work.Item1(work.Item2); }
					catch (Exception e) { Debug.LogException(e); }
				}
			}
		}
	}

	public static class Time
	{
		public static float time;
		public static float timeSinceLevelLoad;
		public static float deltaTime;
		public static float fixedDeltaTime = EngineHost.FrameTime;
		public static float timeScale = 1f;
		public static int frameCount;

		internal static void Reset()
		{
			time = timeSinceLevelLoad = deltaTime = 0f;
			timeScale = 1f;
			frameCount = 0;
		}

		internal static void Advance(float frame)
		{
			frameCount++;
			deltaTime = frame * timeScale;
			time += deltaTime;
			timeSinceLevelLoad += deltaTime;
		}
	}

	public class WaitForSeconds
	{
		internal readonly float seconds;
		public WaitForSeconds(float seconds) { this.seconds = seconds; }
	}
}

namespace UnityEngine.SceneManagement
{
	public static class SceneManager
	{
		internal static readonly System.Collections.Generic.Dictionary<string, System.Action> builders =
			new System.Collections.Generic.Dictionary<string, System.Action>();

		/// <summary>The host's part: what a load of this scene builds.</summary>
		public static void Register(string sceneName, System.Action builder) { builders[sceneName] = builder; }

		// The load happens at the start of the next frame, as in Unity.
		public static void LoadScene(string sceneName) { EngineHost.pendingScene = sceneName; }
	}
}

namespace UnityEngine.Networking { }
namespace UnityEngine.Advertisements { }
namespace UnityEngine.EventSystems { }
