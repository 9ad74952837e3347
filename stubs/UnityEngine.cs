// A stand-in for the game engine, not the engine: only what SpaceshipControl and the example call.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using Numerics = System.Numerics;

namespace UnityEngine {
	/// <summary>
	/// The required type is ignored here, whereas Unity adds the required component when this one
	/// is added.
	/// </summary>
	public class RequireComponent : Attribute {
		public RequireComponent(Type type) {}
	}

	public static class Mathf {
		public static float Abs(float value) { return Math.Abs(value); }
		public static float Clamp(float value, float min, float max) { return Math.Clamp(value, min, max); }
		/// <summary>
		/// Uses a fixed tolerance of 1e-5, unlike Unity, whose tolerance grows with the size of the
		/// values compared.
		/// </summary>
		public static bool Approximately(float a, float b) { return Math.Abs(a - b) < 1e-5f; }
	}

	public struct Vector3 {
		public float x, y, z;
		public Vector3(float x, float y, float z) { this.x = x; this.y = y; this.z = z; }
		public static Vector3 zero { get { return new Vector3(0f, 0f, 0f); } }
		public static Vector3 up { get { return new Vector3(0f, 1f, 0f); } }
		public static Vector3 left { get { return new Vector3(-1f, 0f, 0f); } }
		public static Vector3 forward { get { return new Vector3(0f, 0f, 1f); } }
		public Vector3 normalized { get { return ((Numerics.Vector3)this).Length() > 1e-5f ? Numerics.Vector3.Normalize(this) : zero; } }
		public static Vector3 operator +(Vector3 a, Vector3 b) { return (Numerics.Vector3)a + (Numerics.Vector3)b; }
		public static Vector3 operator -(Vector3 a, Vector3 b) { return (Numerics.Vector3)a - (Numerics.Vector3)b; }
		public static Vector3 operator *(Vector3 a, float d) { return (Numerics.Vector3)a * d; }
		public static Vector3 Lerp(Vector3 a, Vector3 b, float t) { return Numerics.Vector3.Lerp(a, b, Mathf.Clamp(t, 0f, 1f)); }
		public static implicit operator Numerics.Vector3(Vector3 v) { return new Numerics.Vector3(v.x, v.y, v.z); }
		public static implicit operator Vector3(Numerics.Vector3 v) { return new Vector3(v.X, v.Y, v.Z); }
		public override string ToString() { return string.Format("({0:F2}, {1:F2}, {2:F2})", x, y, z); }
	}

	public struct Quaternion {
		internal Numerics.Quaternion value;
		public static Quaternion AngleAxis(float angle, Vector3 axis) {
			return new Quaternion { value = Numerics.Quaternion.CreateFromAxisAngle(Numerics.Vector3.Normalize(axis), angle * MathF.PI / 180f) };
		}
		public static Quaternion operator *(Quaternion a, Quaternion b) { return new Quaternion { value = a.value * b.value }; }
	}

	public static class Time {
		public static float time;
		public static float deltaTime;
	}

	public static class Screen {
		public static bool lockCursor;
	}

	public static class Input {
		static Dictionary<string, float> axes = new Dictionary<string, float>();
		static HashSet<string> buttonsDown = new HashSet<string>();
		public static float GetAxis(string axisName) { float value; axes.TryGetValue(axisName, out value); return value; }
		public static bool GetButtonDown(string buttonName) { return buttonsDown.Contains(buttonName); }
		// Set by the host; the button is down on the frame its value turns to a new non-zero one.
		public static void SetAxis(string axisName, float value) {
			if(value != 0f && value != GetAxis(axisName)) buttonsDown.Add(axisName);
			axes[axisName] = value;
		}
		internal static void EndFrame() { buttonsDown.Clear(); }
	}

	public class WaitForSeconds {
		internal float until;
		public WaitForSeconds(float seconds) { until = Time.time + seconds; }
	}

	public class GameObject {
		/// <summary>
		/// Starts empty and accepts any string in this stub, unlike Unity, where the default is
		/// Untagged and setting a tag that is not defined throws.
		/// </summary>
		public string tag = "";
		internal List<Component> components = new List<Component>();
		public GameObject() { AddComponent<Transform>(); }
		public T AddComponent<T>() where T : Component, new() {
			T component = new T();
			component.gameObject = this;
			components.Add(component);
			return component;
		}
		public T GetComponent<T>() where T : Component {
			return (T)components.Find(component => component is T);
		}
		// Private methods too.
		public void SendMessage(string methodName, params object[] arguments) {
			foreach(Component component in components.ToArray()) {
				MethodInfo method = component.GetType().GetMethod(methodName, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
				if(method != null) method.Invoke(component, arguments);
			}
		}
	}

	public class Component {
		public GameObject gameObject;
		public Transform transform { get { return gameObject.GetComponent<Transform>(); } }
		public Rigidbody rigidbody { get { return gameObject.GetComponent<Rigidbody>(); } }
		public Animation animation { get { return gameObject.GetComponent<Animation>(); } }
		/// <summary>
		/// Searches only the object itself, unlike Unity, which also searches its children.
		/// </summary>
		public T GetComponentInChildren<T>() where T : Component { return gameObject.GetComponent<T>(); }
		public bool CompareTag(string tag) { return gameObject.tag == tag; }
		public void SendMessage(string methodName) { gameObject.SendMessage(methodName); }
		public static implicit operator bool(Component component) { return component != null; }
	}

	public class Transform : Component {
		public Vector3 position;
		public Quaternion localRotation = new Quaternion { value = Numerics.Quaternion.Identity };
		public Vector3 forward { get { return TransformDirection(Vector3.forward); } }
		public Vector3 TransformDirection(Vector3 direction) { return Numerics.Vector3.Transform(direction, localRotation.value); }
		public Vector3 TransformDirection(float x, float y, float z) { return TransformDirection(new Vector3(x, y, z)); }
		public Vector3 InverseTransformDirection(Vector3 direction) { return Numerics.Vector3.Transform(direction, Numerics.Quaternion.Inverse(localRotation.value)); }
	}

	public class Rigidbody : Component {
		public bool freezeRotation;
		public Vector3 velocity;
		HashSet<Collider> inside = new HashSet<Collider>();
		// The physics step.
		internal void Step(float deltaTime, GameObject[] scene) {
			transform.position += velocity * deltaTime;
			foreach(GameObject other in scene) {
				Collider trigger = other.GetComponent<Collider>();
				if(trigger == null) continue;
				bool isInside = (Numerics.Vector3)trigger.ClosestPointOnBounds(transform.position) == transform.position;
				if(isInside == inside.Contains(trigger)) continue;
				if(isInside) inside.Add(trigger); else inside.Remove(trigger);
				gameObject.SendMessage(isInside ? "OnTriggerEnter" : "OnTriggerExit", trigger);
			}
		}
	}

	// A trigger box between its min and max corners.
	public class Collider : Component {
		public Vector3 min, max;
		public Vector3 ClosestPointOnBounds(Vector3 position) { return Numerics.Vector3.Clamp(position, min, max); }
	}

	public enum AnimationBlendMode { Blend }

	public class AnimationState {
		public AnimationBlendMode blendMode;
		public int layer;
		public float time, length;
		public bool enabled;
	}

	public class Animation : Component {
		Dictionary<string, AnimationState> states = new Dictionary<string, AnimationState>();
		public AnimationState this[string name] { get { return states[name]; } }
		public void AddClip(string name, float length) { states[name] = new AnimationState { length = length }; }
		// Stops and rewinds the other states on its layer; a state already playing goes on from its time.
		public void CrossFade(string name) {
			AnimationState state = states[name];
			foreach(AnimationState other in states.Values) {
				if(other != state && other.layer == state.layer) Rewind(other);
			}
			state.enabled = true;
		}
		public void Stop() {
			foreach(AnimationState state in states.Values) Rewind(state);
		}
		static void Rewind(AnimationState state) {
			state.enabled = false;
			state.time = 0f;
		}
		// Each clip plays once: at its length it stops and rewinds.
		internal void Advance(float deltaTime) {
			foreach(AnimationState state in states.Values) {
				if(!state.enabled) continue;
				state.time += deltaTime;
				if(state.time >= state.length) Rewind(state);
			}
		}
	}

	public class MonoBehaviour : Component {
		// Each is a stack of iterators: the one started, then those it yielded.
		List<List<IEnumerator>> coroutines = new List<List<IEnumerator>>();
		public void StartCoroutine(IEnumerator routine) {
			List<IEnumerator> coroutine = new List<IEnumerator> { routine };
			coroutines.Add(coroutine);
			Resume(coroutine);
		}
		public void StopCoroutine(string methodName) {
			coroutines.RemoveAll(coroutine => coroutine[0].GetType().Name.StartsWith("<" + methodName + ">"));
		}
		internal void RunCoroutines() {
			foreach(List<IEnumerator> coroutine in coroutines.ToArray()) {
				WaitForSeconds wait = coroutine[coroutine.Count - 1].Current as WaitForSeconds;
				if(wait == null || Time.time >= wait.until) Resume(coroutine);
			}
		}
		void Resume(List<IEnumerator> coroutine) {
			while(coroutine.Count > 0) {
				IEnumerator top = coroutine[coroutine.Count - 1];
				if(!top.MoveNext()) coroutine.RemoveAt(coroutine.Count - 1);
				else if(top.Current is IEnumerator) coroutine.Add((IEnumerator)top.Current);
				else return;
			}
			coroutines.Remove(coroutine);
		}
	}

	// The host's frame loop.
	public static class Engine {
		public static void Frame(float deltaTime, GameObject[] scene) {
			Time.deltaTime = deltaTime;
			Time.time += deltaTime;
			Send(scene, "FixedUpdate");
			Send(scene, "Step", deltaTime, scene);
			Send(scene, "Update");
			Send(scene, "RunCoroutines");
			Send(scene, "Advance", deltaTime);
			Input.EndFrame();
		}

		static void Send(GameObject[] scene, string methodName, params object[] arguments) {
			foreach(GameObject gameObject in scene) gameObject.SendMessage(methodName, arguments);
		}
	}
}
