// Stand-in for Unity's engine: the built-in components that the game's scripts use.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public class Collider2D : Behaviour
    {
        internal virtual float reach => 0;

        internal bool Overlaps(Collider2D other)
        {
            float dx = transform.position.x - other.transform.position.x, dy = transform.position.y - other.transform.position.y;
            return dx * dx + dy * dy < (reach + other.reach) * (reach + other.reach);
        }
    }

    public class CircleCollider2D : Collider2D
    {
        public float radius = 0.5f;

        internal override float reach => radius;
    }

    public class SpriteRenderer : Behaviour
    {
        public Color color = Color.white;
    }

    public enum TextAlignment
    {
        Left,
        Center,
        Right
    }

    public class GUIText : Behaviour
    {
        public string text = "";
        public TextAlignment alignment;
        internal string printed;
    }

    /// <summary>
    /// Keeps the parameters that the scripts set. Its clips are the host's: a clip is entered on its condition and ends,
    /// after its length, by sending its event's function name to the animator's game object. Nothing plays while its
    /// object is inactive, and it starts afresh when enabled again.
    /// </summary>
    public class Animator : Behaviour
    {
        private readonly List<Clip> clips = new List<Clip>();
        private Dictionary<string, int> integers = new Dictionary<string, int>();
        private HashSet<string> triggers = new HashSet<string>();
        private Clip playing;
        private float endsAt;

        /// <summary>
        /// For the host: a clip entered when the trigger is set.
        /// </summary>
        public void AddClip(string trigger, string function, float seconds)
        {
            clips.Add(new Clip { parameter = trigger, function = function, seconds = seconds });
        }

        /// <summary>
        /// For the host: a clip entered when the int parameter falls below a value.
        /// </summary>
        public void AddClip(string parameter, int below, string function, float seconds)
        {
            clips.Add(new Clip { parameter = parameter, below = below, function = function, seconds = seconds });
        }

        public void SetInteger(string name, int value) => integers[name] = value;

        public void SetTrigger(string name) => triggers.Add(name);

        private void OnEnable()
        {
            integers = new Dictionary<string, int>();
            triggers = new HashSet<string>();
            playing = null;
        }

        private void Update()
        {
            if (playing == null)
            {
                playing = clips.Find(Enters);
                endsAt = Time.time + (playing?.seconds ?? 0);
            }
            else if (Time.time >= endsAt)
            {
                string function = playing.function;
                playing = null;
                gameObject.SendMessage(function);
            }
        }

        private bool Enters(Clip clip)
        {
            return clip.below == null ? triggers.Remove(clip.parameter) : integers.TryGetValue(clip.parameter, out int value) && value < clip.below;
        }

        private class Clip
        {
            internal string parameter, function;
            internal int? below;
            internal float seconds;
        }
    }

    [AttributeUsage(AttributeTargets.Field)]
    public sealed class HideInInspector : Attribute
    {
    }
}
