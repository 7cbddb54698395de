/*
 * Shows the player's current skin on a UI Image. Once the module is ready it loads a sprite atlas
 * through Addressables and indexes its sprites by name, then swaps the image sprite whenever the
 * module reports a mutation change, using the mutation's Skin as the key.
 */
using System.Collections.Generic;
using Features.Modules;
using UnityEngine;
using UnityEngine.AddressableAssets;
using UnityEngine.ResourceManagement.AsyncOperations;
using UnityEngine.U2D;

namespace Features.Player
{
    [RequireComponent(typeof(UnityEngine.UI.Image))]
    public sealed class PlayerView : ModuleProvider<PlayerModule>
    {
        private Dictionary<string, Sprite> sprites = new Dictionary<string, Sprite>();
        private UnityEngine.UI.Image image;
        private AsyncOperationHandle<SpriteAtlas> handle;

        protected override void OnModuleInited()
        {
            image = GetComponent<UnityEngine.UI.Image>();
            Load();
        }

        /// <summary>
        /// Copies every sprite out of the atlas. The copies draw from the atlas, so its handle is
        /// released only when the view is destroyed.
        /// </summary>
        async private void Load()
        {
            const string atlasPath = "Assets/Features/Player/Sprites/skins.spriteatlasv2";
            handle = Addressables.LoadAssetAsync<SpriteAtlas>(atlasPath);
            var atlas = await handle.Task;
            Sprite[] sprs = new Sprite[atlas.spriteCount];

            atlas.GetSprites(sprs);

            // Atlas copies carry a "(Clone)" suffix, so "hero(Clone)" is stored as "hero"; Add
            // throws if two names match up to the first parenthesis.
            foreach (var spr in sprs) sprites.Add(spr.name.Split('(')[0], spr);

            UpdateImage();
        }

        protected override void UpdateView() => module.OnMutationChange += UpdateImage;

        /// <summary>
        /// The indexer throws if Skin is not a key, so this needs Load to have filled the
        /// dictionary.
        /// </summary>
        private void UpdateImage() => image.sprite = sprites[module.Mutation.Skin];

        private void OnDisable() => module.OnMutationChange -= UpdateImage;

        private void OnDestroy() => handle.Release();
    }
}
