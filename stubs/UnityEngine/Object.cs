// Stands in for the Unity engine's scene: objects, game objects, components, transforms and behaviours.
using System;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine {

	public class Object {
		public string name;

		/// <summary>
		/// Only detaches a game object from the scene, at once, and its components stay on it;
		/// Unity destroys the object at the end of the frame.
		/// </summary>
		public static void Destroy (Object obj) {
			(obj as GameObject)?.transform.Detach (); //other objects are left to the collector
		}
	}

	public class ScriptableObject : Object {
	}

	public class HeaderAttribute : Attribute {
		public HeaderAttribute (string header) {
		}
	}

	public class GameObject : Object {
		public Transform transform;
		internal List<Component> components = new List<Component> ();
		bool active = true;

		public GameObject (string name) {
			this.name = name;
			transform = new Transform { gameObject = this };
			PlayerLoop.roots.Add (transform);
		}

		public bool activeSelf { get { return active; } }

		public bool activeInHierarchy { get { return active && (transform.parent == null || transform.parent.gameObject.activeInHierarchy); } }

		public void SetActive (bool value) {
			active = value;
		}

		public T GetComponent<T> () where T : Component {
			return (T)components.Find (c => c is T);
		}

		public T AddComponent<T> () where T : Component {
			return (T)AddComponent (typeof (T));
		}

		// Awake runs as the component is added
		public Component AddComponent (Type type) {
			Component component = (Component)Activator.CreateInstance (type);
			component.gameObject = this;
			components.Add (component);
			(component as MonoBehaviour)?.Send ("Awake");
			return component;
		}

		public void SendMessage (string methodName) {
			foreach (Component component in components.ToArray ()) {
				(component as MonoBehaviour)?.Send (methodName);
			}
		}
	}

	public class Component : Object {
		public GameObject gameObject;

		public Transform transform { get { return gameObject.transform; } }

		public T GetComponent<T> () where T : Component {
			return gameObject.GetComponent<T> ();
		}
	}

	public class Transform : Component {
		/// <summary>
		/// A plain field with no link to the parent: it is neither moved by the parent nor kept
		/// when reparenting, unlike Unity's world position.
		/// </summary>
		public Vector3 position;
		Vector3 euler;
		Transform parentTransform;
		List<Transform> children = new List<Transform> ();

		// the turn in degrees, kept from 0 to 360
		public Vector3 eulerAngles {
			get { return euler; }
			set { euler = new Vector3 (value.x, value.y, (value.z % 360 + 360) % 360); }
		}

		public Transform parent {
			get { return parentTransform; }
			set {
				Detach ();
				parentTransform = value;
				(value == null ? PlayerLoop.roots : value.children).Add (this);
			}
		}

		internal void Detach () {
			(parentTransform == null ? PlayerLoop.roots : parentTransform.children).Remove (this);
		}

		public int childCount { get { return children.Count; } }

		public Transform GetChild (int index) {
			return children [index];
		}

		public Transform Find (string childName) {
			return children.Find (child => child.gameObject.name == childName);
		}
	}

	public class MonoBehaviour : Component {
		internal bool started;

		internal void Send (string methodName) {
			GetType ().GetMethod (methodName, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null)?.Invoke (this, null);
		}

		public void Invoke (string methodName, float time) {
			InvokeRepeating (methodName, time, 0);
		}

		public void InvokeRepeating (string methodName, float time, float repeatRate) {
			PlayerLoop.invokes.Add (new Invocation { behaviour = this, methodName = methodName, time = PlayerLoop.time + time, repeatRate = repeatRate });
		}

		public void CancelInvoke (string methodName) {
			PlayerLoop.invokes.RemoveAll (i => i.behaviour == this && i.methodName == methodName);
		}
	}

	class Invocation {
		public MonoBehaviour behaviour;
		public string methodName;
		public float time;
		public float repeatRate;
	}
}
