/*
 * Button whose click calls the audio module's argument-less PlayMusic.
 */
using Features.Modules;

namespace Features.Audio
{
    public class PlayBgmBtn : ProvidedButton<AudioModule>
    {
        protected override void OnClick() => module.PlayMusic();
    }
}
