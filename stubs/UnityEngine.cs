// Stand-in for the Unity engine, not Unity itself: objects, components, the frame loop and the engine's
// services, with only the members that the game's scripts and the example call.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
	public class Object
	{
		public string name;

		/// <summary>
		/// Only null converts to false; Unity's Object also gives false once the object is
		/// destroyed.
		/// </summary>
		public static implicit operator bool (Object o) => (object) o != null;

		public static Object FindObjectOfType (Type type) => Engine.All<Object> ().FirstOrDefault (type.IsInstanceOfType);
	}

	public class GameObject : Object
	{
		public Transform transform;
		internal List<Component> components = new List<Component> ();
		bool active = true;

		public GameObject (string name)
		{
			this.name = name;
			transform = AddComponent<Transform> ();
			Engine.objects.Add (this);
		}

		public bool activeSelf => active;
		public bool activeInHierarchy => active && (!transform.parent || transform.parent.gameObject.activeInHierarchy);
		public void SetActive (bool value) => active = value;
		public T GetComponent<T> () => components.OfType<T> ().FirstOrDefault ();
		public static GameObject Find (string name) => Engine.objects.FirstOrDefault (g => g.name == name && g.activeInHierarchy);

		public T AddComponent<T> () where T : Component, new()
		{
			var component = new T { gameObject = this };
			components.Add (component);
			Engine.Send (component, "Awake");
			return component;
		}
	}

	public class Component : Object
	{
		public GameObject gameObject;
		public Transform transform => gameObject.transform;
		public T GetComponent<T> () => gameObject.GetComponent<T> ();
	}

	public class Behaviour : Component
	{
		public bool enabled = true;
	}

	public class MonoBehaviour : Behaviour
	{
		internal bool started;
	}

	public class Transform : Component
	{
		/// <summary>
		/// A plain field: setting it leaves localPosition as is, so the world position moves with
		/// the new parent, whereas Unity's parent setter keeps the world position.
		/// </summary>
		public Transform parent;
		public Vector3 localPosition;
		public Quaternion localRotation = Quaternion.identity;

		public Vector3 position
		{
			get => parent ? parent.position + parent.rotation * localPosition : localPosition;
			set => localPosition = parent ? Quaternion.Inverse (parent.rotation) * (value - parent.position) : value;
		}
		public Quaternion rotation
		{
			get => parent ? parent.rotation * localRotation : localRotation;
			set => localRotation = parent ? Quaternion.Inverse (parent.rotation) * value : value;
		}
		public Vector3 eulerAngles => rotation.eulerAngles;
		public Vector3 forward => rotation * Vector3.forward;
		public Vector3 up => rotation * Vector3.up;
		public Transform root => parent ? parent.root : this;
		public Vector3 TransformDirection (Vector3 direction) => rotation * direction;
		public Vector3 InverseTransformDirection (Vector3 direction) => Quaternion.Inverse (rotation) * direction;
		public Vector3 InverseTransformPoint (Vector3 point) => Quaternion.Inverse (rotation) * (point - position);
		public void LookAt (Vector3 point) => rotation = Quaternion.LookRotation (point - position);
	}

	public class Camera : Behaviour
	{
		public float depth;
	}

	public class Renderer : Component
	{
		/// <summary>
		/// Returns the stored array itself, so assigning an element replaces the renderer's
		/// material; Unity's getter returns a copy of the array, where that has no effect.
		/// </summary>
		public Material[] materials;
	}

	public class MeshRenderer : Renderer
	{
	}

	public class Material : Object
	{
		public Color color = Color.white;
	}

	public class AudioClip : Object
	{
	}

	// Plays nothing; keeps the last clip it was given to play.
	public class AudioSource : Behaviour
	{
		public AudioClip clip, lastPlayed;
		public bool loop;
		public float spatialBlend, minDistance, pitch = 1f, volume = 1f;
		public void Play () => lastPlayed = clip;
		public void PlayOneShot (AudioClip clip) => lastPlayed = clip;
	}

	public class RangeAttribute : Attribute
	{
		public RangeAttribute (float min, float max)
		{
		}
	}

	public static class Time
	{
		/// <summary>
		/// Fixed at 0.02 seconds; in Unity it equals fixedDeltaTime, by default 0.02, only inside
		/// FixedUpdate and varies with the frame elsewhere.
		/// </summary>
		public static float deltaTime => 0.02f;
	}

	public static class Input
	{
		// Held by the host program in place of keys, sticks and the mouse.
		public static Dictionary<string, float> axes = new Dictionary<string, float> ();
		/// <summary>
		/// An axis nobody set reads 0; Unity throws an ArgumentException for an axis name it has
		/// not set up.
		/// </summary>
		public static float GetAxis (string axisName) => axes.GetValueOrDefault (axisName);
	}

	// Reads PlayerPrefs.txt, key=value lines in the working directory, on each call.
	public static class PlayerPrefs
	{
		public static int GetInt (string key, int defaultValue = 0) => Get (key) is string v ? int.Parse (v, CultureInfo.InvariantCulture) : defaultValue;
		public static float GetFloat (string key, float defaultValue = 0f) => Get (key) is string v ? float.Parse (v, CultureInfo.InvariantCulture) : defaultValue;

		static string Get (string key) => File.Exists ("PlayerPrefs.txt")
			? File.ReadLines ("PlayerPrefs.txt").Select (l => l.Split ('=')).Where (p => p.Length == 2 && p[0].Trim () == key).Select (p => p[1].Trim ()).FirstOrDefault ()
			: null;
	}

	public static class Application
	{
		public static void LoadLevel (int index) => Engine.loading = index;
	}

	// Stand-in only: the scene list, the objects of the loaded scene and the frame loop.
	public static class Engine
	{
		public static List<Action> levels = new List<Action> ();
		public static List<GameObject> objects = new List<GameObject> ();
		internal static int loading = -1;

		public static void Frame ()
		{
			if (loading >= 0)
			{
				objects.Clear ();
				int index = loading;
				loading = -1;
				levels[index] ();
			}
			foreach (var behaviour in Live ().Where (b => !b.started))
			{
				behaviour.started = true;
				Send (behaviour, "Start");
			}
			Broadcast ("FixedUpdate");
			Physics.Step ();
			Broadcast ("Update");
			Broadcast ("LateUpdate");
		}

		internal static IEnumerable<T> All<T> () => objects.Where (g => g.activeInHierarchy).SelectMany (g => g.components).OfType<T> ().ToList ();

		static IEnumerable<MonoBehaviour> Live () => All<MonoBehaviour> ().Where (b => b.enabled).ToList ();

		// A behaviour enabled after this frame's starts waits for the next frame.
		static void Broadcast (string message)
		{
			foreach (var behaviour in Live ().Where (b => b.started))
			{
				Send (behaviour, message);
			}
		}

		// Calls a message by name, private or public, on enabled behaviours of active objects.
		internal static void Send (Component component, string message, params object[] args)
		{
			if (component is Behaviour behaviour && behaviour.enabled && behaviour.gameObject.activeInHierarchy)
			{
				component.GetType ().GetMethod (message, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic)?.Invoke (component, args);
			}
		}
	}
}

namespace UnityEngine.UI
{
	public class Image : Component
	{
		public Color color = Color.white;
	}
}

namespace UnityEngine.EventSystems
{
	public class PointerEventData
	{
		public Vector2 position;
	}

	public interface IPointerDownHandler
	{
		void OnPointerDown (PointerEventData eventData);
	}

	public interface IPointerUpHandler
	{
		void OnPointerUp (PointerEventData eventData);
	}

	public interface IDragHandler
	{
		void OnDrag (PointerEventData eventData);
	}
}
