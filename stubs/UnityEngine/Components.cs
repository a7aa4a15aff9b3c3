// Stand-in for Unity: art, sound, particles and 2D physics components, holding their values; sound and
// physics are plain: Play prints a line, and bodies move as Engine.Step says.
using System;

namespace UnityEngine
{
    public class Sprite : Object
    {
    }

    public class AudioClip : Object
    {
    }

    public class SpriteRenderer : Component
    {
        public Sprite sprite;
        public Color color = Color.white;
        public bool enabled = true;
    }

    public class AudioSource : Component
    {
        public AudioClip clip;
        public bool loop;
        public float volume = 1f;

        /// <summary>Prints the clip and who plays it, in place of the speakers.</summary>
        public void Play() => Console.WriteLine($"sound: {gameObject.name} plays {clip?.name}");
    }

    public class ParticleSystem : Component
    {
        public float emissionRate;
    }

    public class Rigidbody2D : Component
    {
        public Vector2 velocity;

        /// <summary>Mass 1, over one step of 0.02 s.</summary>
        public void AddForce(Vector2 force) => velocity = (Vector3)velocity + (Vector3)(force * Time.deltaTime);
    }

    public class BoxCollider2D : Component
    {
        public Vector2 size = new Vector2(1f, 1f);
    }

    public class Collision2D
    {
        public GameObject gameObject;
    }
}
