/*
 * Plays the serialized Sounds value through the audio module, using its name as the clip file
 * name.
 */
using Features.Modules;
using UnityEngine;

namespace Features.Audio
{
    public class BaseSound : ModuleProvider<AudioModule>
    {
        [SerializeField] private Sounds sound;

        public void Play() => module.PlaySound(sound.ToString());
    }
}
