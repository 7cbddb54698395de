using System.Collections.Generic;
using Features.Modules;
using UnityEngine;
using UnityEngine.AddressableAssets;
using UnityEngine.U2D;

namespace Features.Player
{
    [RequireComponent(typeof(UnityEngine.UI.Image))]
    public sealed class PlayerView : ModuleProvider<PlayerModule>
    {
        /// <summary>
        /// Keyed by sprite name with everything from the first "(" dropped, so "Frog(Clone)" is
        /// stored as "Frog".
        /// </summary>
        private Dictionary<string, Sprite> sprites = new Dictionary<string, Sprite>();
        private UnityEngine.UI.Image image;

        protected override void OnModuleInited()
        {
            image = GetComponent<UnityEngine.UI.Image>();
            Load();
        }

        /// <summary>
        /// Copies every sprite out of the atlas and then releases the atlas handle.
        /// </summary>
        async private void Load()
        {
            const string atlasPath = "Assets/Features/Player/Sprites/skins.spriteatlasv2";
            var handle = Addressables.LoadAssetAsync<SpriteAtlas>(atlasPath);
            var atlas = await handle.Task;
            Sprite[] sprs = new Sprite[atlas.spriteCount];

            atlas.GetSprites(sprs);

            // Dictionary.Add throws when two sprites share a name before "(".
            foreach (var spr in sprs) sprites.Add(spr.name.Split('(')[0], spr);

            handle.Release();

            UpdateImage();
        }

        protected override void UpdateView() => module.OnMutationChange += UpdateImage;

        /// <summary>
        /// The skin name must match a key in sprites, or the lookup throws. Events that arrive
        /// before Load finishes hit the still-empty dictionary.
        /// </summary>
        private void UpdateImage() => image.sprite = sprites[module.Mutation.Skin];

        private void OnDisable() => module.OnMutationChange -= UpdateImage;
    }
}
