// Stand-in for the Unity engine's renderers, colliders, camera, audio and assets: plain data, no
// rendering, no sound device (sounds are reported on the console).
using System;

namespace UnityEngine
{
	public class Sprite : Object { }

	public class AudioClip : Object { }

	public class Renderer : Component
	{
		public bool enabled = true;
	}

	public class SpriteRenderer : Renderer
	{
		public Sprite sprite;
	}

	public class Collider : Component { }

	public class BoxCollider : Collider
	{
		public Vector3 size;
	}

	public class Collider2D : Behaviour { }

	// An axis-aligned box at its object's position; size zero is a point.
	public class BoxCollider2D : Collider2D
	{
		public Vector2 size;
	}

	public class Camera : Behaviour
	{
		public float orthographicSize = 5;
		public float aspect = 1;
	}

	public class AudioSource : Behaviour
	{
		public AudioClip clip;
		[NonSerialized] bool playing;

		public bool isPlaying { get { return playing; } }

		public void Play()
		{
			playing = true;
			Console.WriteLine("[music] " + clip.name + " playing");
		}

		public void Stop()
		{
			playing = false;
			Console.WriteLine("[music] " + clip.name + " stopped");
		}

		public static void PlayClipAtPoint(AudioClip clip, Vector3 position)
		{
			Console.WriteLine("[sound] " + clip.name);
		}
	}
}
