// Stand-in for the Unity engine's object model: Object, GameObject, Component, Behaviour,
// MonoBehaviour and Transform. Lifecycle, coroutines, invokes and cloning live in Engine.cs.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
	public class Object
	{
		string objectName;
		internal bool destroyed;

		public virtual string name { get => objectName; set => objectName = value; }

		static bool IsNull(Object o) => ReferenceEquals(o, null) || o.destroyed;

		// As in Unity, a destroyed object compares equal to null.
		public static bool operator ==(Object a, Object b) => IsNull(a) ? IsNull(b) : !IsNull(b) && ReferenceEquals(a, b);
		public static bool operator !=(Object a, Object b) => !(a == b);
		public static implicit operator bool(Object o) => !IsNull(o);
		public override bool Equals(object other) => other is Object o ? this == o : other == null && destroyed;
		public override int GetHashCode() => base.GetHashCode();
		public override string ToString() => name;

		public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation) where T : Object
		{
			// The rotation argument is ignored and the clone keeps the original's eulerAngles,
			// whereas Unity applies the rotation given.
			return Engine.Clone(original, position);
		}

		/// <summary>Takes effect at the end of the frame, with the object's children.</summary>
		public static void Destroy(Object obj)
		{
			Engine.Destroy(obj);
		}
	}

	public sealed class GameObject : Object
	{
		internal readonly List<Component> components = new List<Component>();
		internal bool active = true;

		/// <summary>
		/// Any string can be set as a tag here; Unity throws for a tag not defined in the project.
		/// </summary>
		public string tag = "Untagged";
		public Transform transform { get; }

		public GameObject(string name)
		{
			this.name = name;
			transform = new Transform();
			Attach(transform);
			Engine.Register(this);
		}

		public GameObject gameObject => this;
		public bool activeSelf => active;
		public bool activeInHierarchy => active && (transform.parent == null || transform.parent.gameObject.activeInHierarchy);

		public void SetActive(bool value)
		{
			if (active == value)
				return;
			bool was = activeInHierarchy;
			active = value;
			Engine.ActivationChanged(this, was);
		}

		/// <summary>
		/// A destroyed component stays in the list, so this can still return it (it compares equal
		/// to null), where Unity returns null.
		/// </summary>
		public T GetComponent<T>() => components.OfType<T>().FirstOrDefault();

		public T AddComponent<T>() where T : Component, new()
		{
			T component = new T();
			Attach(component);
			if (activeInHierarchy)
				Engine.Activate(this);
			return component;
		}

		internal void Attach(Component component)
		{
			component.owner = this;
			components.Add(component);
		}

		/// <summary>Calls the named method, public or private, on each script of the object.</summary>
		public void SendMessage(string methodName, object value = null)
		{
			// A name that no script has is skipped silently here; Unity's SendMessage logs an
			// error when no receiver is found.
			foreach (MonoBehaviour script in components.OfType<MonoBehaviour>().ToList())
				Engine.Call(script, methodName, value);
		}
	}

	public class Component : Object
	{
		internal GameObject owner;

		public GameObject gameObject => owner;
		public Transform transform => owner.transform;
		public string tag { get => owner.tag; set => owner.tag = value; }
		public override string name { get => owner.name; set => owner.name = value; }

		public T GetComponent<T>() => owner.GetComponent<T>();
	}

	public class Behaviour : Component
	{
		bool enabledFlag = true;

		public bool enabled
		{
			get => enabledFlag;
			set
			{
				if (enabledFlag == value)
					return;
				enabledFlag = value;
				if (this is MonoBehaviour script && owner.activeInHierarchy)
					Engine.SetScriptOn(script, value);
			}
		}
	}

	public class MonoBehaviour : Behaviour
	{
		internal bool awoken, started, on;

		public Coroutine StartCoroutine(IEnumerator routine) => Engine.StartCoroutine(this, routine);
		public void StopCoroutine(IEnumerator routine) => Engine.StopCoroutines(this, routine);
		public void StopAllCoroutines() => Engine.StopCoroutines(this, null);

		public void Invoke(string methodName, float time) => Engine.AddInvoke(this, methodName, time, -1f);
		public void InvokeRepeating(string methodName, float time, float repeatRate) => Engine.AddInvoke(this, methodName, time, repeatRate);
		public void CancelInvoke(string methodName) => Engine.CancelInvoke(this, methodName);

		public static void print(object message) => Debug.Log(message);
	}

	public sealed class Coroutine
	{
		internal IEnumerator routine;
		internal MonoBehaviour owner;
		internal bool done, atEndOfFrame;
		internal int readyFrame;
		internal double readyTime;
	}

	public class YieldInstruction
	{
	}

	public sealed class WaitForSeconds : YieldInstruction
	{
		internal readonly float seconds;

		public WaitForSeconds(float seconds) { this.seconds = seconds; }
	}

	public sealed class WaitForEndOfFrame : YieldInstruction
	{
	}

	/// <summary>
	/// World position is the parent's world position plus localPosition; parents' rotation and scale
	/// are not applied.
	/// </summary>
	public sealed class Transform : Component
	{
		Transform parentTransform;
		internal readonly List<Transform> children = new List<Transform>();

		public Vector3 localPosition;
		public Vector3 localScale = Vector3.one;
		public Vector3 eulerAngles;

		public Vector3 position
		{
			get => parentTransform == null ? localPosition : parentTransform.position + localPosition;
			set => localPosition = parentTransform == null ? value : value - parentTransform.position;
		}

		public Transform parent { get => parentTransform; set => SetParent(value); }

		/// <summary>Keeps the world position.</summary>
		public void SetParent(Transform newParent)
		{
			Vector3 world = position;
			bool was = gameObject.activeInHierarchy;
			parentTransform?.children.Remove(this);
			parentTransform = newParent;
			newParent?.children.Add(this);
			position = world;
			Engine.ActivationChanged(gameObject, was);
		}

		public int childCount => children.Count;
		public Transform GetChild(int index) => children[index];
	}
}
