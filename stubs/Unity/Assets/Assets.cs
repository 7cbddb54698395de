// Stand-in for the Unity engine: the asset types (text, sprite, sprite atlas, audio clip, audio source, mixer).
using System;
using System.Collections.Generic;
using System.Linq;
using StandIn;

namespace UnityEngine
{
    /// <summary>A text file asset.</summary>
    public class TextAsset : Object
    {
        public TextAsset(string text, string name = "")
        {
            this.text = text;
            this.name = name;
        }

        public string text { get; }
    }

    /// <summary>A picture; the stand-in keeps only its name.</summary>
    public class Sprite : Object
    {
        public Sprite(string name) => this.name = name;
    }

    /// <summary>A sound; the stand-in keeps only its name.</summary>
    public class AudioClip : Object
    {
        public AudioClip(string name) => this.name = name;
    }

    /// <summary>Plays clips by writing them to Engine.Out: `music: Name` for Play, `sound: Name` for PlayOneShot.</summary>
    public class AudioSource : Behaviour
    {
        public AudioClip clip;
        [Range(0f, 1f)] public float volume = 1f;
        private bool playing;

        /// <summary>The source that played last, shown by the look command.</summary>
        internal static AudioSource LastPlayed { get; private set; }

        static AudioSource() => Engine.OnReset += () => LastPlayed = null;

        public bool isPlaying => playing && clip != null && Active;

        /// <summary>An engine component works as soon as its object is active, before any script message.</summary>
        private bool Active => enabled && gameObject.activeInHierarchy;

        /// <summary>Plays the clip from the start; without a clip nothing plays, as in Unity.</summary>
        public void Play()
        {
            playing = clip != null && Enabled(nameof(Play));
            if (playing)
            {
                LastPlayed = this;
                Engine.Out.WriteLine("music: " + clip.name);
            }
        }

        public void Stop() => playing = false;

        public void PlayOneShot(AudioClip clip)
        {
            if (clip == null)
            {
                Engine.Err.WriteLine("PlayOneShot was called with a null AudioClip.");
            }
            else if (Enabled(nameof(PlayOneShot)))
            {
                Engine.Out.WriteLine("sound: " + clip.name);
            }
        }

        private bool Enabled(string call)
        {
            if (!Active)
            {
                Engine.Err.WriteLine($"AudioSource.{call} on {name}: can not play a disabled audio source");
            }
            return Active;
        }
    }
}

namespace UnityEngine.U2D
{
    /// <summary>A set of sprites; it hands out copies named `Name(Clone)`, as Unity does.</summary>
    public class SpriteAtlas : Object
    {
        private readonly Sprite[] sprites;

        internal SpriteAtlas(string name, IEnumerable<Sprite> sprites)
        {
            this.name = name;
            this.sprites = sprites.ToArray();
        }

        public int spriteCount => sprites.Length;

        /// <summary>Fills the array with copies of the sprites; returns how many were written.</summary>
        public int GetSprites(Sprite[] result)
        {
            var count = Math.Min(result.Length, sprites.Length);
            for (var i = 0; i < count; i++)
            {
                result[i] = new Sprite(sprites[i].name + "(Clone)");
            }
            return count;
        }

        /// <summary>A copy of the named sprite, or null when the atlas has none of that name.</summary>
        public Sprite GetSprite(string name)
        {
            var sprite = sprites.FirstOrDefault(s => s.name == name);
            return sprite == null ? null : new Sprite(sprite.name + "(Clone)");
        }
    }
}

namespace UnityEngine.Audio
{
    /// <summary>A mixer whose exposed parameters are plain named values.</summary>
    public class AudioMixer : Object
    {
        private readonly Dictionary<string, float> values = new Dictionary<string, float>();

        internal AudioMixer(string name) => this.name = name;

        public bool SetFloat(string name, float value)
        {
            values[name] = value;
            return true;
        }

        public bool GetFloat(string name, out float value) => values.TryGetValue(name, out value);
    }
}
