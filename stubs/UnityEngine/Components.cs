// Stands in for the Unity engine (not rebuilt): cameras, renderers, materials, particles, sound,
// GUI and physics parts. They are a renderer and a sound device that keep their values and draw or
// play nothing; the physics parts are moved and touched by the frame loop in Host.
using System.Collections.Generic;

namespace UnityEngine {
	public class Camera : Behaviour {
		public Rect pixelRect;
		public float orthographicSize;
	}

	public class Renderer : Component {
		public bool enabled = true;
		Material current;

		/// <summary>A blank material when none was set.</summary>
		public Material material {
			get { return current ?? (current = new Material()); }
			set { current = value; }
		}
	}

	public class Material : Object {
		public Shader shader;
		readonly Dictionary<string, Color> colors = new Dictionary<string, Color>();
		readonly Dictionary<string, float> floats = new Dictionary<string, float>();
		readonly Dictionary<string, Texture> textures = new Dictionary<string, Texture>();
		readonly Dictionary<string, Vector2> offsets = new Dictionary<string, Vector2>();

		public Color color {
			get { Color c; return colors.TryGetValue("_Color", out c) ? c : Color.white; }
			set { colors["_Color"] = value; }
		}

		public void SetColor(string propertyName, Color color) { colors[propertyName] = color; }
		public void SetFloat(string propertyName, float value) { floats[propertyName] = value; }
		public void SetTexture(string propertyName, Texture texture) { textures[propertyName] = texture; }
		public void SetTextureOffset(string propertyName, Vector2 offset) { offsets[propertyName] = offset; }

		public Vector2 GetTextureOffset(string propertyName) {
			Vector2 offset;
			return offsets.TryGetValue(propertyName, out offset) ? offset : new Vector2(0, 0);
		}
	}

	public class Shader : Object {
		public static void WarmupAllShaders() {
		}
	}

	public class Texture : Object {
	}

	public class Texture2D : Texture {
	}

	public class RenderTexture : Texture {
	}

	public static class Graphics {
		/// <summary>Draws nothing; the frame loop lists the materials blitted in the last frame.</summary>
		public static void Blit(RenderTexture source, RenderTexture dest, Material mat) {
			Host.blits.Add(mat);
		}
	}

	public class ParticleSystem : Component {
		public Color startColor;
		public float startSpeed;

		public void Emit(int count) {
		}

		public void Emit(Vector3 position, Vector3 velocity, float size, float lifetime, Color color) {
		}
	}

	public class AudioClip : Object {
	}

	public class AudioSource : Behaviour {
		public AudioClip clip;
		public float volume = 1;
		public float pan;

		public void Play() {
		}

		public void Pause() {
		}

		public void Stop() {
		}

		public void PlayOneShot(AudioClip clip) {
		}
	}

	public class Font : Object {
	}

	public class GUISkin : Object {
		public Font font;
	}

	public class GUIText : Behaviour {
		public string text = "";
		public int fontSize;
		public Color color = Color.white;
	}

	public class GUITexture : Behaviour {
		public Color color = new Color(0.5f, 0.5f, 0.5f, 0.5f);
	}

	public class TextMesh : Component {
		public string text = "";
	}

	public class Collider : Component {
		public bool enabled = true;
		public bool isTrigger;
	}

	/// <summary>The only collider shape here: a box, turned and scaled with its transform.</summary>
	public class BoxCollider : Collider {
		public Vector3 size = Vector3.one;
	}

	public class Collision {
	}

	public class Rigidbody : Component {
		/// <summary>Moves the body every frame; no gravity and no push-back.</summary>
		public Vector3 velocity;

		public Vector3 position { get { return transform.position; } set { transform.position = value; } }

		public void MovePosition(Vector3 position) {
			transform.position = position;
		}
	}
}
