/*
 * Binds three sliders to the audio module's master, music and effect volumes. Slider values are
 * copied from the module in OnModuleInited, listeners are attached in UpdateView and removed in
 * OnDisable, so moving a slider writes its value straight into the module.
 */
using Features.Modules;
using UnityEngine;
using UnityEngine.UI;

namespace Features.Audio
{
    public sealed class VolumeSettings : ModuleProvider<AudioModule>
    {
        [SerializeField] private Slider masterSlider;
        [SerializeField] private Slider musicSlider;
        [SerializeField] private Slider sfxSlider;

        protected override void OnModuleInited()
        {
            // Assigning value fires onValueChanged when it changes, so any listener attached at
            // that moment would write the same volume back to the module.
            masterSlider.value = module.MasterVolume;
            musicSlider.value = module.BgmVolume;
            sfxSlider.value = module.SfxVolume;
        }

        protected override void UpdateView()
        {
            masterSlider.onValueChanged.AddListener(SetMasterVolume);
            musicSlider.onValueChanged.AddListener(SetMusicVolume);
            sfxSlider.onValueChanged.AddListener(SetSFXVolume);
        }

        public void SetMasterVolume(float volume) => module.MasterVolume = volume;

        public void SetMusicVolume(float volume) => module.BgmVolume = volume;

        public void SetSFXVolume(float volume) => module.SfxVolume = volume;

        private void OnDisable()
        {
            masterSlider.onValueChanged.RemoveListener(SetMasterVolume);
            musicSlider.onValueChanged.RemoveListener(SetMusicVolume);
            sfxSlider.onValueChanged.RemoveListener(SetSFXVolume);
        }
    }
}
