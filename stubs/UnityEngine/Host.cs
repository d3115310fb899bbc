// Stands in for the Unity engine (not rebuilt): the host-facing side, where the start registers
// scene builders, holds keys and axes and steps frames, and the frame loop that runs them.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine {
	public static class Host {
		internal class Invocation {
			internal readonly MonoBehaviour target;
			internal readonly string method;
			internal float due;
			internal readonly float repeat;

			internal Invocation(MonoBehaviour target, string method, float due, float repeat) {
				this.target = target;
				this.method = method;
				this.due = due;
				this.repeat = repeat;
			}
		}

		static readonly Dictionary<string, Action> builders = new Dictionary<string, Action>();
		internal static readonly List<GameObject> scene = new List<GameObject>();
		internal static readonly List<Invocation> invokes = new List<Invocation>();
		internal static readonly List<KeyValuePair<string, bool>> loads = new List<KeyValuePair<string, bool>>();
		internal static readonly List<Material> blits = new List<Material>();
		static HashSet<string> holding = new HashSet<string>();
		static Dictionary<string, float> holdingAxes = new Dictionary<string, float>();
		static readonly Dictionary<Tuple<Type, string>, MethodInfo> methods = new Dictionary<Tuple<Type, string>, MethodInfo>();
		static Dictionary<long, Collider[]> touching = new Dictionary<long, Collider[]>();

		/// <summary>What Input.acceleration reads: the device lying flat unless set.</summary>
		public static Vector3 tilt = new Vector3(0, 0, -1);

		/// <summary>The materials that Graphics.Blit drew through in the last frame.</summary>
		public static IReadOnlyList<Material> Blits { get { return blits; } }

		public static void Register(string sceneName, Action build) {
			builders[sceneName] = build;
		}

		/// <summary>Starts afresh, as the program does: empty scene, time 0, nothing held, then
		/// builds the named scene.</summary>
		public static void Begin(string sceneName, int seed) {
			scene.Clear();
			invokes.Clear();
			loads.Clear();
			touching.Clear();
			Physics.ignored.Clear();
			Input.held = new HashSet<string>();
			Input.before = new HashSet<string>();
			Input.axes = new Dictionary<string, float>();
			Hold(new string[0], new Dictionary<string, float>());
			tilt = new Vector3(0, 0, -1);
			Time.time = 0;
			Time.timeScale = 1;
			Random.source = new System.Random(seed);
			builders[sceneName]();
		}

		/// <summary>Takes an object and its children out of the running scene: a prefab gets no
		/// Start, Update or contacts.</summary>
		public static GameObject Prefab(GameObject prefab) {
			scene.Remove(prefab);
			foreach (Transform child in prefab.transform.children) Prefab(child.gameObject);
			return prefab;
		}

		/// <summary>Holds these keys, buttons and axes down from the next frame on, and lets go of the rest.</summary>
		public static void Hold(IEnumerable<string> names, Dictionary<string, float> axes) {
			holding = new HashSet<string>(names);
			holdingAxes = new Dictionary<string, float>(axes);
		}

		public static void Step(int frames) {
			for (int i = 0; i < frames; i++) Frame();
		}

		static void Frame() {
			Input.before = Input.held;
			Input.held = new HashSet<string>(holding);
			Input.axes = new Dictionary<string, float>(holdingAxes);
			Time.deltaTime = Time.timeScale / 60f;
			Time.time += Time.deltaTime;

			if (Time.deltaTime > 0) Contacts();

			List<MonoBehaviour> behaviours = scene.SelectMany(g => g.components.OfType<MonoBehaviour>()).ToList();
			foreach (MonoBehaviour b in behaviours) {
				if (!b.started && Runs(b)) {
					b.started = true;
					Send(b, "Start");
				}
			}
			foreach (MonoBehaviour b in behaviours) {
				if (b.started && Runs(b)) Send(b, "Update");
			}

			foreach (Invocation call in invokes.Where(c => c.due <= Time.time).ToList()) {
				if (call.repeat < 0) invokes.Remove(call);
				else call.due += call.repeat;
				Send(call.target, call.method);
			}

			blits.Clear();
			foreach (Camera camera in Object.FindObjectsOfType<Camera>().Where(c => c.enabled).ToList()) {
				foreach (MonoBehaviour b in camera.gameObject.components.OfType<MonoBehaviour>().Where(b => b.enabled).ToList()) {
					Send(b, "OnRenderImage", new RenderTexture(), new RenderTexture());
				}
			}

			scene.RemoveAll(g => g.destroyed);
			invokes.RemoveAll(c => c.target.gameObject.destroyed);
			List<KeyValuePair<string, bool>> pending = loads.ToList();
			loads.Clear();
			foreach (KeyValuePair<string, bool> load in pending) {
				if (!load.Value) {
					foreach (GameObject g in scene) g.MarkDestroyed();
					scene.Clear();
					invokes.Clear();
					touching.Clear();
				}
				builders[load.Key]();
			}
		}

		static bool Runs(MonoBehaviour b) {
			return b.enabled && b.gameObject.activeInHierarchy;
		}

		/// <summary>Calls the method of that name, private ones too, if the behaviour has one.</summary>
		static void Send(MonoBehaviour target, string method, params object[] args) {
			MethodInfo m;
			var key = Tuple.Create(target.GetType(), method);
			if (!methods.TryGetValue(key, out m)) {
				m = methods[key] = target.GetType().GetMethod(method, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, args.Select(a => a.GetType()).ToArray(), null);
			}
			if (m != null) m.Invoke(target, args);
		}

		/// <summary>Moves bodies by their velocity, then sends the contact messages: a box touches
		/// another when the upright boxes around them overlap. Pairs that no behaviour hears are
		/// passed over.</summary>
		static void Contacts() {
			foreach (Rigidbody body in Object.FindObjectsOfType<Rigidbody>()) {
				body.position += body.velocity * Time.deltaTime;
			}

			var boxes = new List<Tuple<BoxCollider, Vector3, Vector3, bool>>();
			foreach (BoxCollider box in Object.FindObjectsOfType<BoxCollider>().Where(c => c.enabled)) {
				System.Numerics.Matrix4x4 m = box.transform.localToWorld;
				Vector3 h = box.size * 0.5f;
				Vector3 extent = new Vector3(
					Math.Abs(m.M11) * h.x + Math.Abs(m.M21) * h.y + Math.Abs(m.M31) * h.z,
					Math.Abs(m.M12) * h.x + Math.Abs(m.M22) * h.y + Math.Abs(m.M32) * h.z,
					Math.Abs(m.M13) * h.x + Math.Abs(m.M23) * h.y + Math.Abs(m.M33) * h.z);
				Vector3 centre = new Vector3(m.M41, m.M42, m.M43);
				bool heard = box.gameObject.components.Any(c => c is MonoBehaviour);
				boxes.Add(Tuple.Create(box, centre - extent, centre + extent, heard));
			}
			boxes.Sort((a, b) => a.Item2.x.CompareTo(b.Item2.x));

			var now = new Dictionary<long, Collider[]>();
			for (int i = 0; i < boxes.Count; i++) {
				var a = boxes[i];
				for (int j = i + 1; j < boxes.Count && boxes[j].Item2.x < a.Item3.x; j++) {
					var b = boxes[j];
					Collider ca = a.Item1, cb = b.Item1;
					if ((a.Item4 || b.Item4) && a.Item2.y < b.Item3.y && b.Item2.y < a.Item3.y && a.Item2.z < b.Item3.z && b.Item2.z < a.Item3.z && !Physics.Ignores(ca.gameObject.layer, cb.gameObject.layer)) {
						now[(long)Math.Min(ca.id, cb.id) << 32 | (uint)Math.Max(ca.id, cb.id)] = new[] { ca, cb };
					}
				}
			}

			var messages = new List<Action>();
			foreach (KeyValuePair<long, Collider[]> pair in now) {
				Collider a = pair.Value[0], b = pair.Value[1];
				bool first = !touching.ContainsKey(pair.Key);
				if (a.isTrigger || b.isTrigger) {
					if (first) {
						messages.Add(() => Message(a, "OnTriggerEnter", b));
						messages.Add(() => Message(b, "OnTriggerEnter", a));
					}
				}
				else {
					string name = first ? "OnCollisionEnter" : "OnCollisionStay";
					messages.Add(() => Message(a, name, new Collision()));
					messages.Add(() => Message(b, name, new Collision()));
				}
			}
			touching = now;
			foreach (Action message in messages) message();
		}

		static void Message(Collider receiver, string method, object argument) {
			foreach (MonoBehaviour b in receiver.gameObject.components.OfType<MonoBehaviour>().ToList()) {
				Send(b, method, argument);
			}
		}
	}
}
