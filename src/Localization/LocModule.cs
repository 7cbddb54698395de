/*
 * Serves localized text and sprites. The language is read from PlayerPrefs in CreateModule and
 * written back in Dispose. LoadUi loads the UI string table into a CsvLoader, then loads the
 * sprite atlas, and only after both sets Loaded. Dialogue CSV files and sprites are fetched by
 * path on demand, and the loaders are cleared on Dispose. A dialogue starts when its id is stored
 * in NextDialogue and a window is opened through UiModule; GetLocalizedText then reads that file
 * for the current language.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Threading.Tasks;
using Features.Loading;
using Features.Modules;
using Features.UI;
using UnityEngine;
using UnityEngine.AddressableAssets;
using UnityEngine.U2D;

namespace Features.Localization
{
    public sealed class LocModule : AbstractModule
    {
        private const string uiAssetPath = "Assets/Features/Loc/Data/uiText.csv";
        private const string defaultPath = "Assets/Features/Loc/Data/";
        private const string atlasPath = "Assets/Features/UI/Sprites/character_portret/portret.spriteatlasv2";
        private const string defaultSpritePath = "Assets/Features/UI/Sprites/";
        
        private Language key;
        private TextAsset uiText;
        private UiModule uiModule;

        private readonly AssetLoader<TextAsset> assetLoader = new(50);
        private readonly AssetLoader<Sprite> spriteLoader = new (50);
        private readonly CsvLoader csvLoader = new();
        private readonly string replacement = "#";

        public string NextDialogue { get; private set; }
        public Language Key
        {
            get => key;
            set
            {
                if (key != value)
                {
                    key = value;
                    // uiText is assigned in LoadUi, so this setter needs LoadUi to have finished.
                    csvLoader.Load(uiText.text, key);
                    OnKeyChange();
                }
            }
        }
        
        public StringBuilder LogText { get; private set; }
        public string AlertMessage { get; private set; }
        public string AlertSprite { get; private set; }

        public event Action OnKeyChange = () => { };
        
        private SpriteAtlas spriteAtlas;

        protected override void CreateModule()
        {
            LogText = new StringBuilder();
            uiModule = world.GetModule<UiModule>();
            
            // A missing Language pref reads as 0 and is cast to Language.
            key = (Language) PlayerPrefs.GetInt("Language");
            
            LoadUi();
        }

        /// <summary>
        /// async void, so CreateModule does not wait for it; other code can tell it has finished
        /// only through Loaded.
        /// </summary>
        private async void LoadUi()
        {
            uiText = await assetLoader.GetAsset(uiAssetPath);

            csvLoader.Load(uiText.text, key);
            spriteAtlas = await Addressables.LoadAssetAsync<SpriteAtlas>(atlasPath).Task;
            
            Loaded = true;
        }

        public Sprite GetSpriteFromAtlas(string name)
        {
            // A null name becomes an empty string. spriteAtlas is loaded in LoadUi, before Loaded.
            return spriteAtlas.GetSprite(name ?? "");
        }
              
        public void AddLogEntry(string line, string title)
        {
            // For title "A" and line "B" this appends "A. B" followed by a newline.
            LogText.Append(title + ". " + line + "\n");
        }

        public void SetDialogue(string id)
        {
            NextDialogue = id;
        }

        public void StartDialogue(string id, WindowInfo windowInfo = WindowInfo.Dialogue, bool closePrevious = true)
        {
            NextDialogue = id;
            uiModule.Open(windowInfo, closePrevious);
        }
        
        /// <summary>
        /// Every "#" is replaced, so "Day #" with arg "3" becomes "Day 3".
        /// </summary>
        private string GetWithArgument(string line, string arg)
        {
            return line.Replace(replacement, arg);
        }
        
        public string GetLocalizedValue(string id)
        {
            return csvLoader.GetString(id);
        }

        public async Task<List<string>> GetLocalizedText()
        {
            // Reads the file named by NextDialogue, so SetDialogue or StartDialogue must run
            // first; each returned string is column (int)Key of one row.
            return csvLoader.GetText(await GetFile(NextDialogue), Key);
        }
        
        public async Task<Sprite> GetSprite(string filename)
        {
            return await spriteLoader.GetAsset(defaultSpritePath + filename);
        }
        
        private async Task<TextAsset> GetFile(string filename)
        {
            // For example, filename "intro" loads Assets/Features/Loc/Data/intro.csv.
            return await assetLoader.GetAsset(defaultPath + filename + ".csv");
        }
        
        public override void Dispose()
        {
            base.Dispose();
            assetLoader.Clear();
            spriteLoader.Clear();
            PlayerPrefs.SetInt("Language", (int)key);
        }
    }
}
