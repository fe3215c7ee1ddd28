// Stand-in for the Unity engine's player loop, not a Unity API: the console player and the tests
// load scenes and run frames through it. It holds the live objects, runs the scripts' messages
// (Awake, OnEnable, Start, Update), coroutines, invokes, a physics step without collisions, the SDK
// stand-ins' queued answers, and clones objects for Instantiate.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
	public static class Engine
	{
		/// <summary>Builds scene N's objects; the player sets it.</summary>
		public static Action<int> SceneBuilder;

		public static int frameCount { get; private set; }

		internal static double time;
		static readonly List<GameObject> objects = new List<GameObject>();
		static readonly List<Coroutine> coroutines = new List<Coroutine>();
		static readonly List<Invocation> invokes = new List<Invocation>();
		static readonly List<(int frame, Action answer)> answers = new List<(int, Action)>();
		static readonly List<Object> pendingDestroys = new List<Object>();
		static int pendingScene = -1;
		static bool loading;

		class Invocation
		{
			public MonoBehaviour owner;
			public string method;
			public double due;
			public float repeat;
		}

		public static IEnumerable<GameObject> Objects => objects.Where(o => !o.destroyed);

		public static GameObject Find(string name) => Objects.FirstOrDefault(o => o.name == name);

		internal static void Register(GameObject obj) => objects.Add(obj);

		/// <summary>Destroys every scene object, builds scene N, then runs Awake and OnEnable.</summary>
		public static void LoadScene(int scene)
		{
			foreach (GameObject obj in objects.ToList())
				MarkDestroyed(obj);
			objects.Clear();
			coroutines.Clear();
			invokes.Clear();
			pendingDestroys.Clear();
			pendingScene = -1;
			loading = true;
			try
			{
				SceneBuilder(scene);
			}
			finally
			{
				loading = false;
			}
			foreach (GameObject obj in objects.ToList())
				if (obj.transform.parent == null && obj.active)
					Activate(obj);
		}

		internal static void RequestScene(int scene) => pendingScene = scene;

		/// <summary>Queues an SDK stand-in's answer for a later frame.</summary>
		public static void Answer(Action answer) => answers.Add((frameCount, answer));

		/// <summary>One frame, in Unity's order.</summary>
		public static void Frame()
		{
			frameCount++;
			// Each frame counts as exactly 1/60 second times timeScale, so timers and motion come
			// out the same on every run, whereas Unity measures the real time between frames.
			Time.deltaTime = 1f / 60f * Time.timeScale;
			time += Time.deltaTime;

			List<MonoBehaviour> waiting;
			while ((waiting = Scripts().Where(s => !s.started && IsRunning(s)).ToList()).Count > 0)
				foreach (MonoBehaviour script in waiting)
					if (!script.started && IsRunning(script))
					{
						script.started = true;
						Call(script, "Start", null);
					}

			foreach (MonoBehaviour script in Scripts().ToList())
				if (script.started && IsRunning(script))
					Call(script, "Update", null);

			foreach (Invocation call in invokes.ToList())
			{
				if (!invokes.Contains(call) || call.due > time)
					continue;
				if (call.repeat > 0f)
					call.due += call.repeat;
				else
					invokes.Remove(call);
				Call(call.owner, call.method, null);
			}

			foreach (Coroutine routine in coroutines.ToList())
				if (!routine.done && !routine.atEndOfFrame && routine.readyFrame <= frameCount && routine.readyTime <= time)
					Step(routine);

			foreach (GameObject obj in Objects.ToList())
			{
				// Unlike Unity, bodies move once per frame after Update and coroutines, using the
				// frame's deltaTime rather than a fixed timestep before Update, and gravity is
				// always -9.81 times gravityScale rather than the project's Physics2D setting.
				Rigidbody2D body = obj.GetComponent<Rigidbody2D>();
				if (body != null && !body.isKinematic && obj.activeInHierarchy)
				{
					obj.transform.position += (Vector3)(body.velocity * Time.deltaTime);
					body.velocity += new Vector2(0f, -9.81f) * body.gravityScale * Time.deltaTime;
				}
			}

			foreach (var queued in answers.Where(a => a.frame < frameCount).ToList())
			{
				answers.Remove(queued);
				queued.answer();
			}

			foreach (Coroutine routine in coroutines.ToList())
				if (!routine.done && routine.atEndOfFrame)
				{
					routine.atEndOfFrame = false;
					Step(routine);
				}
			coroutines.RemoveAll(r => r.done);

			foreach (Object obj in pendingDestroys.ToList())
				MarkDestroyed(obj);
			pendingDestroys.Clear();
			objects.RemoveAll(o => o.destroyed);
			invokes.RemoveAll(i => i.owner.destroyed);
			coroutines.RemoveAll(r => r.owner.destroyed);
			PlayerPrefs.Flush();

			if (pendingScene >= 0)
				LoadScene(pendingScene);
		}

		/// <summary>Sends a message, with or without the value as each method takes, to every script of every live object.</summary>
		public static void Broadcast(string methodName, object value = null)
		{
			foreach (MonoBehaviour script in Scripts().ToList())
				Call(script, methodName, value);
		}

		static IEnumerable<MonoBehaviour> Scripts() => Objects.SelectMany(o => o.components.OfType<MonoBehaviour>());

		static bool IsRunning(MonoBehaviour script) => !script.destroyed && script.enabled && script.gameObject.activeInHierarchy;

		static readonly Dictionary<(Type, string), MethodInfo> methods = new Dictionary<(Type, string), MethodInfo>();

		/// <summary>Calls a script's method by name, with or without the value as it takes; logs what it throws, as Unity does.</summary>
		public static bool Call(MonoBehaviour script, string methodName, object value)
		{
			Type type = script.GetType();
			if (!methods.TryGetValue((type, methodName), out MethodInfo method))
			{
				for (Type t = type; t != null && method == null; t = t.BaseType)
					method = t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)
						.Where(m => m.Name == methodName && m.GetParameters().Length <= 1).OrderByDescending(m => m.GetParameters().Length).FirstOrDefault();
				methods[(type, methodName)] = method;
			}
			if (method == null)
				return false;
			ParameterInfo[] parameters = method.GetParameters();
			try
			{
				if (parameters.Length == 1 && value is string text && parameters[0].ParameterType != typeof(string))
					value = Convert.ChangeType(text, parameters[0].ParameterType, System.Globalization.CultureInfo.InvariantCulture);
				method.Invoke(script, parameters.Length == 0 ? null : new[] { value });
			}
			catch (TargetInvocationException e)
			{
				Debug.LogError(e.InnerException);
			}
			return true;
		}

		/// <summary>Runs Awake (the first time) and OnEnable on the object's scripts and its active children's.</summary>
		internal static void Activate(GameObject obj)
		{
			if (loading || !obj.activeInHierarchy)
				return;
			List<Transform> children = obj.transform.children.ToList();
			foreach (MonoBehaviour script in obj.components.OfType<MonoBehaviour>().ToList())
			{
				if (!script.awoken)
				{
					script.awoken = true;
					Call(script, "Awake", null);
				}
				if (script.enabled && !script.on && obj.activeInHierarchy)
					SetScriptOn(script, true);
			}
			foreach (Transform child in children)
				if (child.gameObject.active)
					Activate(child.gameObject);
		}

		static void Deactivate(GameObject obj)
		{
			foreach (MonoBehaviour script in obj.components.OfType<MonoBehaviour>())
				if (script.on)
					SetScriptOn(script, false);
			foreach (Transform child in obj.transform.children.ToList())
				Deactivate(child.gameObject);
		}

		internal static void SetScriptOn(MonoBehaviour script, bool on)
		{
			script.on = on;
			if (on)
				Call(script, "OnEnable", null);
			else
			{
				// This stops the script's coroutines even when only the script is disabled; Unity
				// keeps them running then and stops them only when the GameObject is deactivated
				// or the script is destroyed.
				StopCoroutines(script, null);
				Call(script, "OnDisable", null);
			}
		}

		internal static void ActivationChanged(GameObject obj, bool wasActive)
		{
			bool isActive = obj.activeInHierarchy;
			if (isActive && !wasActive)
				Activate(obj);
			else if (wasActive && !isActive)
				Deactivate(obj);
		}

		internal static void Destroy(Object obj)
		{
			if (!ReferenceEquals(obj, null))
				pendingDestroys.Add(obj);
		}

		/// <summary>
		/// Objects destroyed here, by Destroy or by loading a scene, get no OnDisable or OnDestroy
		/// call, which Unity sends; a destroyed component also stays in its GameObject's component
		/// list.
		/// </summary>
		static void MarkDestroyed(Object obj)
		{
			if (obj.destroyed)
				return;
			obj.destroyed = true;
			if (obj is GameObject go)
			{
				foreach (Transform child in go.transform.children.ToList())
					MarkDestroyed(child.gameObject);
				foreach (Component component in go.components)
					component.destroyed = true;
				go.transform.parent?.children.Remove(go.transform);
			}
		}

		internal static Coroutine StartCoroutine(MonoBehaviour owner, IEnumerator routine)
		{
			Coroutine coroutine = new Coroutine { owner = owner, routine = routine };
			coroutines.Add(coroutine);
			Step(coroutine);
			return coroutine;
		}

		static void Step(Coroutine coroutine)
		{
			bool more;
			try
			{
				more = coroutine.routine.MoveNext();
			}
			catch (Exception e)
			{
				Debug.LogError(e);
				more = false;
			}
			if (!more || coroutine.done)
			{
				coroutine.done = true;
				return;
			}
			object current = coroutine.routine.Current;
			coroutine.readyFrame = frameCount + 1;
			// Any yield other than WaitForSeconds and WaitForEndOfFrame, including a nested
			// Coroutine or IEnumerator, resumes on the next frame, whereas Unity waits for the
			// nested routine to finish.
			coroutine.readyTime = current is WaitForSeconds wait ? time + wait.seconds : 0d;
			coroutine.atEndOfFrame = current is WaitForEndOfFrame;
		}

		/// <summary>Stops that very enumerator on the script, or all of the script's coroutines when routine is null.</summary>
		internal static void StopCoroutines(MonoBehaviour owner, IEnumerator routine)
		{
			foreach (Coroutine coroutine in coroutines)
				if (coroutine.owner == owner && (routine == null || ReferenceEquals(coroutine.routine, routine)))
					coroutine.done = true;
		}

		internal static void AddInvoke(MonoBehaviour owner, string method, float delay, float repeat)
		{
			invokes.Add(new Invocation { owner = owner, method = method, due = time + delay, repeat = repeat });
		}

		internal static void CancelInvoke(MonoBehaviour owner, string method)
		{
			invokes.RemoveAll(i => i.owner == owner && i.method == method);
		}

		/// <summary>
		/// Instantiate: clones the whole hierarchy. Public fields of scripts are copied (arrays and
		/// [Serializable] classes deep), engine components keep their state, and references into the
		/// cloned hierarchy point at the clones.
		/// </summary>
		internal static T Clone<T>(T original, Vector3 position) where T : Object
		{
			GameObject source = original as GameObject ?? ((Component)(Object)original).gameObject;
			Dictionary<Object, Object> map = new Dictionary<Object, Object>(ReferenceEqualityComparer.Instance);
			bool wasLoading = loading;
			loading = true;
			GameObject copy = CopyTree(source, map);
			loading = wasLoading;
			foreach (KeyValuePair<Object, Object> pair in map)
				if (pair.Key is Component component)
					CopyFields(component, (Component)pair.Value, map);
			copy.name = source.name + "(Clone)";
			copy.transform.localPosition = position;
			if (copy.active)
				Activate(copy);
			return (T)map[original];
		}

		static GameObject CopyTree(GameObject source, Dictionary<Object, Object> map)
		{
			GameObject copy = new GameObject(source.name) { tag = source.tag, active = source.active };
			map[source] = copy;
			map[source.transform] = copy.transform;
			copy.transform.localScale = source.transform.localScale;
			copy.transform.eulerAngles = source.transform.eulerAngles;
			foreach (Component component in source.components.Where(c => !(c is Transform)))
			{
				Component clone = (Component)Activator.CreateInstance(component.GetType());
				copy.Attach(clone);
				map[component] = clone;
			}
			foreach (Transform child in source.transform.children)
			{
				GameObject childCopy = CopyTree(child.gameObject, map);
				childCopy.transform.parent = copy.transform;
				childCopy.transform.localPosition = child.localPosition;
			}
			return copy;
		}

		static void CopyFields(Component source, Component target, Dictionary<Object, Object> map)
		{
			if (source is Transform)
				return;
			bool script = source is MonoBehaviour;
			for (Type type = source.GetType(); type != typeof(Component); type = type.BaseType)
			{
				if (type == typeof(MonoBehaviour))
					continue;
				// A script's non-public fields are skipped, so private fields that Unity copies
				// because they are serialized keep the clone's initial values here.
				BindingFlags flags = BindingFlags.Instance | BindingFlags.Public | BindingFlags.DeclaredOnly | (script && type != typeof(Behaviour) ? 0 : BindingFlags.NonPublic);
				foreach (FieldInfo field in type.GetFields(flags))
					field.SetValue(target, CopyValue(field.GetValue(source), map));
			}
		}

		static object CopyValue(object value, Dictionary<Object, Object> map)
		{
			switch (value)
			{
				case null:
					return null;
				case Object obj:
					return map.TryGetValue(obj, out Object clone) ? clone : obj;
				case Array array:
					Array copy = (Array)array.Clone();
					for (int i = 0; i < copy.Length; i++)
						copy.SetValue(CopyValue(array.GetValue(i), map), i);
					return copy;
			}
			Type type = value.GetType();
			if (type.IsClass && type != typeof(string) && type.IsDefined(typeof(SerializableAttribute), false))
			{
				object copy = Activator.CreateInstance(type);
				foreach (FieldInfo field in type.GetFields(BindingFlags.Instance | BindingFlags.Public))
					field.SetValue(copy, CopyValue(field.GetValue(value), map));
				return copy;
			}
			return value;
		}
	}
}
