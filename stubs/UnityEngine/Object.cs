// Stands in for the Unity engine (not rebuilt): objects, components, behaviours and transforms,
// with the members that the game's scripts call and what the start needs to build its scenes.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine {
	/// <summary>
	/// Equality here is plain reference equality, so a destroyed object never compares equal to
	/// null, unlike Unity, whose overloaded == reports a destroyed object as null.
	/// </summary>
	public class Object {
		internal static int lastId;
		internal int id = ++lastId;
		string objectName = "";

		public virtual string name { get { return objectName; } set { objectName = value; } }

		public override string ToString() {
			return name + " (" + GetType().FullName + ")";
		}

		/// <summary>Clones the whole hierarchy of a game object or a component's object into the scene;
		/// fields that named an object inside the original name the clone's counterpart.</summary>
		public static Object Instantiate(Object original) {
			// An original that is neither a game object nor a component fails this cast with an
			// InvalidCastException in this stub, whereas Unity also clones other objects such as
			// materials.
			GameObject source = original as GameObject ?? ((Component)original).gameObject;
			var map = new Dictionary<Object, Object>();
			GameObject copy = source.CloneTree(map);
			copy.name = source.name + "(Clone)";
			foreach (Object clone in map.Values) {
				(clone as Component)?.Remap(map);
			}
			copy.transform.parentTransform = null;
			copy.transform.position = source.transform.position;
			copy.transform.rotation = source.transform.rotation;
			return map[original];
		}

		public static Object Instantiate(Object original, Vector3 position, Quaternion rotation) {
			Object clone = Instantiate(original);
			Transform t = clone is GameObject ? ((GameObject)clone).transform : ((Component)clone).transform;
			t.position = position;
			t.rotation = rotation;
			return clone;
		}

		/// <summary>Marks the object gone; the scene lets go of it at the end of the frame.</summary>
		public static void Destroy(Object obj) {
			((GameObject)obj).MarkDestroyed();
		}

		public static T[] FindObjectsOfType<T>() where T : Component {
			return Host.scene.Where(g => g.activeInHierarchy).SelectMany(g => g.components.OfType<T>()).ToArray();
		}
	}

	public sealed class GameObject : Object {
		internal readonly List<Component> components = new List<Component>();
		internal bool activeSelf = true;
		internal bool destroyed;
		public int layer;
		public Transform transform { get; private set; }

		public GameObject(string name) {
			this.name = name;
			transform = AddComponent<Transform>();
			Host.scene.Add(this);
		}

		internal bool activeInHierarchy {
			get { return activeSelf && !destroyed && (transform.parent == null || transform.parent.gameObject.activeInHierarchy); }
		}

		public void SetActive(bool value) {
			activeSelf = value;
		}

		public T AddComponent<T>() where T : Component, new() {
			T component = new T();
			component.owner = this;
			components.Add(component);
			return component;
		}

		public T GetComponent<T>() where T : Component {
			return components.OfType<T>().FirstOrDefault();
		}

		public T[] GetComponents<T>() where T : Component {
			return components.OfType<T>().ToArray();
		}

		public static GameObject Find(string name) {
			// A name containing '/' is compared whole in this stub, whereas Unity reads it as a
			// path through the hierarchy.
			return Host.scene.FirstOrDefault(g => g.name == name && g.activeInHierarchy);
		}

		public Camera camera { get { return GetComponent<Camera>(); } }
		public Renderer renderer { get { return GetComponent<Renderer>(); } }
		public Collider collider { get { return GetComponent<Collider>(); } }
		public Rigidbody rigidbody { get { return GetComponent<Rigidbody>(); } }
		public ParticleSystem particleSystem { get { return GetComponent<ParticleSystem>(); } }

		internal GameObject CloneTree(Dictionary<Object, Object> map) {
			var copy = new GameObject(name) { layer = layer, activeSelf = activeSelf };
			map[this] = copy;
			copy.components.Clear();
			foreach (Component c in components) {
				Component cc = c.Copy();
				cc.owner = copy;
				copy.components.Add(cc);
				map[c] = cc;
			}
			copy.transform = (Transform)map[transform];
			copy.transform.children.Clear();
			foreach (Transform child in transform.children) {
				GameObject childCopy = child.gameObject.CloneTree(map);
				childCopy.transform.parentTransform = copy.transform;
				copy.transform.children.Add(childCopy.transform);
			}
			return copy;
		}

		internal void MarkDestroyed() {
			destroyed = true;
			foreach (Transform child in transform.children) {
				child.gameObject.MarkDestroyed();
			}
		}
	}

	public class Component : Object {
		internal GameObject owner;

		public GameObject gameObject { get { return owner; } }
		public Transform transform { get { return owner.transform; } }
		public override string name { get { return owner.name; } set { owner.name = value; } }

		/// <summary>The object's own active state, as the engine's old member had it.</summary>
		public bool active { get { return owner.activeSelf; } set { owner.SetActive(value); } }

		public T[] GetComponents<T>() where T : Component {
			return owner.GetComponents<T>();
		}

		public Renderer renderer { get { return owner.renderer; } }
		public Collider collider { get { return owner.collider; } }
		public Rigidbody rigidbody { get { return owner.rigidbody; } }
		public ParticleSystem particleSystem { get { return owner.particleSystem; } }

		internal virtual Component Copy() {
			Component copy = (Component)MemberwiseClone();
			copy.id = ++lastId;
			return copy;
		}

		internal void Remap(Dictionary<Object, Object> map) {
			for (Type t = GetType(); t != typeof(Component); t = t.BaseType) {
				foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)) {
					Object value = f.GetValue(this) as Object;
					if (value != null && map.ContainsKey(value)) {
						f.SetValue(this, map[value]);
					}
				}
			}
		}
	}

	public class Behaviour : Component {
		public bool enabled = true;
	}

	public class MonoBehaviour : Behaviour {
		internal bool started;

		public void Invoke(string methodName, float time) {
			Host.invokes.Add(new Host.Invocation(this, methodName, Time.time + time, -1));
		}

		public void InvokeRepeating(string methodName, float time, float repeatRate) {
			Host.invokes.Add(new Host.Invocation(this, methodName, Time.time + time, repeatRate));
		}
	}

	[AttributeUsage(AttributeTargets.Field)]
	public sealed class HideInInspector : Attribute {
	}

	public sealed class Transform : Component {
		Vector3 local;
		System.Numerics.Quaternion localRotation = System.Numerics.Quaternion.Identity;
		Vector3 scale = Vector3.one;
		internal Transform parentTransform;
		internal List<Transform> children = new List<Transform>();

		internal override Component Copy() {
			Transform copy = (Transform)base.Copy();
			copy.children = new List<Transform>();
			return copy;
		}

		internal System.Numerics.Matrix4x4 localToWorld {
			get {
				System.Numerics.Matrix4x4 m = System.Numerics.Matrix4x4.CreateScale(scale.ToNumerics())
					* System.Numerics.Matrix4x4.CreateFromQuaternion(localRotation)
					* System.Numerics.Matrix4x4.CreateTranslation(local.ToNumerics());
				return parentTransform == null ? m : m * parentTransform.localToWorld;
			}
		}

		public Vector3 localPosition { get { return local; } set { local = value; } }

		public Vector3 position {
			get { return parentTransform == null ? local : new Vector3(System.Numerics.Vector3.Transform(local.ToNumerics(), parentTransform.localToWorld)); }
			set {
				System.Numerics.Matrix4x4 inverse;
				System.Numerics.Matrix4x4.Invert(parentTransform == null ? System.Numerics.Matrix4x4.Identity : parentTransform.localToWorld, out inverse);
				local = new Vector3(System.Numerics.Vector3.Transform(value.ToNumerics(), inverse));
			}
		}

		internal Quaternion rotation {
			get { return new Quaternion(parentTransform == null ? localRotation : parentTransform.rotation.q * localRotation); }
			set { localRotation = parentTransform == null ? value.q : System.Numerics.Quaternion.Inverse(parentTransform.rotation.q) * value.q; }
		}

		public Vector3 eulerAngles { get { return rotation.ToEuler(); } set { rotation = Quaternion.Euler(value); } }
		public Vector3 localEulerAngles { get { return new Quaternion(localRotation).ToEuler(); } set { localRotation = Quaternion.Euler(value).q; } }
		public Vector3 localScale { get { return scale; } set { scale = value; } }

		internal Vector3 lossyScale {
			get { return parentTransform == null ? scale : Vector3.Scale(parentTransform.lossyScale, scale); }
		}

		public Vector3 up { get { return rotation * Vector3.up; } }

		/// <summary>Setting the parent keeps the world position, rotation and scale.</summary>
		public Transform parent {
			get { return parentTransform; }
			set {
				Vector3 p = position;
				Quaternion r = rotation;
				Vector3 s = lossyScale;
				if (parentTransform != null) parentTransform.children.Remove(this);
				parentTransform = value;
				if (value != null) value.children.Add(this);
				rotation = r;
				position = p;
				Vector3 ps = value == null ? Vector3.one : value.lossyScale;
				scale = new Vector3(s.x / ps.x, s.y / ps.y, s.z / ps.z);
			}
		}

		public int childCount { get { return children.Count; } }

		public Transform GetChild(int index) {
			// An index out of range throws the list's ArgumentOutOfRangeException in this stub,
			// whereas Unity throws its own UnityException for a child out of bounds.
			return children[index];
		}
	}
}
