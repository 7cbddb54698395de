/*
 * Runs the day-by-day level loop: game data and sprites, level choice, trait bans, item rewards
 * and scoring. Load reads the JSON, indexes each list by Id, creates the hint panel, loads the
 * atlas, waits for the save and UI modules, restores saved state and calls LoadDay. StartDay seeds
 * Random from the level, hands pending ban traits to the player and saves, and OnDayStart then
 * draws new bans and any win rewards. A day is lost when the chosen mutation has any trait ever
 * banned in the run.
 */
using Features.Loading;
using Features.Modules;
using Features.Player;
using Features.Save;
using Features.UI;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using UnityEngine;
using UnityEngine.AddressableAssets;
using UnityEngine.ResourceManagement.AsyncOperations;
using UnityEngine.U2D;

namespace Features.Level
{
    public class LevelModule : AbstractModule, ISave
    {
        /// <summary>
        /// Story runs end once lvlIndex reaches this value; see NextDay and OnCutsceneEnd.
        /// </summary>
        private const int maxStoryDays = 7;

        private const string startCutscene = "Assets/Features/UI/Cutscenes/Prefabs/StartCutscene.prefab";
        private const string gamedataPath = "Assets/Features/Level/Data/gamedata.json";
        private const string atlasPath = "Assets/Features/Level/Sprites/items.spriteatlasv2";
        private const string hintPath = "Assets/Features/UI/Prefabs/HintView.prefab";

        /// <summary>
        /// Empty default handlers let the events be invoked without a null check.
        /// </summary>
        public event Action OnFirstCharacteristic = () => { };
        public event Action OnSecondCharacteristic = () => { };
        public event Action OnSelectChange = () => { };

        private readonly Dictionary<int, ItemData> items = new Dictionary<int, ItemData>();
        /// <summary>
        /// Ids of catalog items the player does not own yet. AddRandomItem draws from this list and
        /// removes each pick, so no item is granted twice.
        /// </summary>
        private readonly List<int> remainItems = new List<int>();
        private readonly Dictionary<int, MutationData> mutations = new Dictionary<int, MutationData>();
        private readonly Dictionary<int, CharacteristicData> characteristics = new Dictionary<int, CharacteristicData>();
        private readonly Dictionary<int, TraitData> traits = new Dictionary<int, TraitData>();

        private bool isRandom;
        private bool isHardMode;
        private Queue<LevelData> levels = new Queue<LevelData>();
        /// <summary>
        /// Traits drawn at a day's start. StartDay later hands any still pending to the player, and
        /// Save appends them to the saved list.
        /// </summary>
        private List<int> newBanTraits = new List<int>();
        /// <summary>
        /// Every trait banned so far in the run; GetResult counts a loss if the mutation has any of
        /// them.
        /// </summary>
        private HashSet<int> allBanTraits = new HashSet<int>();

        #region Assets

        private UiModule uiModule;
        private SaveModule saveModule;
        private Localization.LocModule locModule;
        private PlayerModule playerModule;
        private GameObject cutscene;

        private Dictionary<string, Sprite> sprites = new Dictionary<string, Sprite>();
        private AsyncOperationHandle<SpriteAtlas> atlasHandle;
        private readonly AssetLoader<GameObject> loader = new AssetLoader<GameObject>(50);

        #endregion Assets

        #region Properties

        public IReadOnlyDictionary<int, ItemData> Items => items;
        public IReadOnlyDictionary<int, MutationData> Mutations => mutations;
        public IReadOnlyDictionary<int, CharacteristicData> Characteristics => characteristics;
        public IReadOnlyDictionary<int, TraitData> Traits => traits;
        public Queue<LevelData> Levels => levels;
        /// <summary>
        /// Reads the saved day, which Save copies from lvlIndex, so it can lag behind lvlIndex
        /// until the next save.
        /// </summary>
        public int DayId => saveModule.Data.DayId;
        public LevelData Current { get; private set; }

        private int firstSelect;
        public int FirstCharacteristic {
            get => firstSelect;
            private set {
                // Raises its event only when the value changes.
                if (firstSelect != value) {
                    firstSelect = value;
                    OnFirstCharacteristic();
                }
            }
        }

        private int secondSelect;
        public int SecondCharacteristic {
            get => secondSelect;
            private set {
                if (secondSelect != value) {
                    secondSelect = value;
                    OnSecondCharacteristic();
                }
            }
        }

        private AbstractData selectHint;

        public AbstractData Select {
            get => selectHint;
            private set {
                // Compares by reference, so the same record set twice raises no event.
                if (selectHint != value) {
                    selectHint = value;
                    OnSelectChange();
                }
            }
        }

        #endregion

        protected override void CreateModule()
        {
            Load();
        }

        public void SelectCharacteristic(int id, int itemId)
        {
            // Slot 0 sets the first characteristic; any other slot sets the second.
            if (itemId == 0) {
                FirstCharacteristic = id;
            } else {
                SecondCharacteristic = id;
            }
        }

        public ItemData GetRndItem()
        {
            // The int overload of Random.Range excludes its upper bound, so the index runs from 0
            // to Count-1. At least one item is required.
            return playerModule.Items[UnityEngine.Random.Range(0, playerModule.Items.Count)];
        }

        public Sprite GetSprite(string name)
        {
            // The dictionary indexer throws KeyNotFoundException for a name with no sprite.
            return sprites[name];
        }

        private HintView hintView;

        public void SelectItem(ItemData data)
        {
            // Selecting the current data again leaves the panel unchanged.
            if (Select == data) { 
                return;
            }

            Select = data;
            hintView.Reset();
            // Example: an item with characteristics [2, 5] fills the panel with the entries for
            // ids 2 and 5 and their icons.
            foreach (int c in data.Characteristics) {
                CharacteristicData character = characteristics[c];
                hintView.AddHint(character, sprites[character.Icon]);
            }
            hintView.Selected = true;
        }

        public void SelectTrait(AbstractTraitData data)
        {
            if (Select == data) { 
                return;
            }

            Select = data;
            hintView.Reset();
            hintView.AddHint(data, sprites[data.Icon]);
            hintView.Selected = true;
        }

        public void Deselect()
        {
            Select = null;
            hintView.Selected = false;
        }

        public async Task OnTransitionEnd()
        {
            await uiModule.Open(WindowInfo.Newspaper, true);
            // The dialogue window opens only when the level names a start dialogue.
            if (Current.StartDialogue != null) {
                locModule.SetDialogue(Current.StartDialogue);
                await uiModule.Open(WindowInfo.Dialogue, false);
            }
        }

        public void OnCutsceneEnd()
        {
            // At day 0 the opening cutscene is freed and the first level starts without raising
            // lvlIndex. At or past maxStoryDays the run returns to the menu; any value in between
            // does nothing.
            if (lvlIndex == 0) {
                UnityEngine.Object.Destroy(cutscene);
                handle.Release();
                Current = GetNextLevel();
                StartDay();
            } else if (lvlIndex >= maxStoryDays) {
                LoadingController.Instance.LoadScene(SceneInfo.Menu);
            }
        }

        private bool isLastWin;
        /// <summary>
        /// Past the last story day this plays the cutscene again instead of advancing. Endless runs
        /// always advance.
        /// </summary>
        public void NextDay()
        {
            // Example in story mode: at lvlIndex 6 this loads the next level and sets lvlIndex to
            // 7; the next call plays the cutscene, whose end then loads the menu.
            if (!isRandom && lvlIndex >= maxStoryDays) {
                StartCutscene(startCutscene);
            } else {
                Current = GetNextLevel();
                lvlIndex++;
                StartDay();
            }
        }

        private void StartDay()
        {
            if (Current.Seed == -1) { 
                // The seed is written into Current before saving, so a restored day starts from
                // the same seed.
                Current.Seed = DateTime.UtcNow.GetHashCode();
            }
            UnityEngine.Random.InitState(Current.Seed);
            // GetBanItem advances traitIndex, so this hands over each trait not yet returned and
            // then stops.
            while (traitIndex < newBanTraits.Count) {
                playerModule.AddBanItem(GetBanItem());
            }
            saveModule.Save();
            OnDayStart();
        }

        public void Save()
        {
            saveModule.Data.BannedTraits.AddRange(newBanTraits);
            saveModule.Data.DayId = lvlIndex;
            saveModule.Data.Last = Current;
            saveModule.Data.IsLastWin = isLastWin;
        }

        private int lvlIndex;
        private LevelData GetNextLevel()
        {
            if (isRandom) {
                return new LevelData();
            }
            return levels.Dequeue();
        }

        private void LoadDay()
        {
            if (Current == null) {
                StartCutscene(startCutscene);
            } else { 
                StartDay();
            }
        }

        private AsyncOperationHandle<GameObject> handle;
        private async void StartCutscene(string path)
        {
            handle = Addressables.LoadAssetAsync<GameObject>(path);
            cutscene = UnityEngine.Object.Instantiate(await handle.Task);
            await uiModule.Open(WindowInfo.Cutscene, true);
        }

        private async void OnDayStart()
        {
            // Hard mode bans 2 traits; otherwise Range(1, 3) gives 1 or 2.
            AddRndBanTraits(isHardMode ? 2 : UnityEngine.Random.Range(1, 3));
            // Reward for winning the previous day: hard mode gives 1 item and 1 roll, normal mode
            // 2 items, 3 health and 3 rolls.
            if (isLastWin) {
                if (isHardMode) {
                    AddRandomItem(1);
                    FullPlayerRates(0, 1);
                } else {
                    AddRandomItem(2);
                    FullPlayerRates(3, 3);
                }
            }
            await uiModule.Open(WindowInfo.Transition, true);
        }

        private void FullPlayerRates(int hp, int rolls)
        {
            // Adds to the current values instead of setting them.
            playerModule.Health += hp;
            playerModule.Rolls += rolls;
        }

        private void AddRndBanTraits(int count)
        {
            traitIndex = 0;
            newBanTraits.Clear();
            // Example: mutation traits [4, 7, 9] with count 2 lose one at a random index, for
            // example leaving [4, 9]. A mutation with count or fewer traits keeps them all.
            newBanTraits.AddRange(playerModule.Mutation.Traits);
            while (newBanTraits.Count > count) {
                int index = UnityEngine.Random.Range(0, newBanTraits.Count);
                newBanTraits.RemoveAt(index);
            }
            // A union, so earlier bans stay in force.
            allBanTraits.UnionWith(newBanTraits);
        }

        private void AddRandomItem(int count)
        {
            for (int i = 0; i < count; i++) {
                // Stops early once the player owns every item.
                if (remainItems.Count == 0) {
                    return;
                }
                int rnd = remainItems[UnityEngine.Random.Range(0, remainItems.Count)];
                remainItems.Remove(rnd);
                playerModule.AddItem(Items[rnd]);
                // The id also goes into the saved item list.
                saveModule.Data.Items.Add(rnd);
            }
        }

        private int traitIndex;
        public TraitData GetBanItem()
        {
            if (traitIndex < newBanTraits.Count) {
                // Returns each pending trait once, then null.
                return Traits[newBanTraits[traitIndex++]];
            }
            return null;
        }

        public void AddLinkedItem(string text)
        {
            // int.Parse throws FormatException for text that is not a number.
            playerModule.AddBanItem(Traits[int.Parse(text)]);
        }

        public void SetMutation()
        {
            playerModule.SetMutation(GetMutation(firstSelect, secondSelect));
        }

        private MutationData GetMutation(int first, int second)
        {
            // Returns the first mutation whose characteristics contain both ids, or null if none
            // does. The same id passed twice matches any mutation containing it.
            foreach (KeyValuePair<int, MutationData> m in mutations)
            {
                if (m.Value.Characteristics.Contains(first) && m.Value.Characteristics.Contains(second))
                {
                    return m.Value;
                }
            }
            return null;
        }

        public async void LoadLevel()
        {
            // Scores the day before the result window opens; the dialogue key then follows that
            // result.
            isLastWin = GetResult();
            await uiModule.Open(WindowInfo.Result, true);
            locModule.StartDialogue(isLastWin ? "win0" : "lose0", WindowInfo.Dialogue, false);
        }

        private bool GetResult()
        {
            foreach (int trait in playerModule.Mutation.Traits) {
                if (allBanTraits.Contains(trait)) { 
                    return false;
                }
            }
            return true;
        }

        #region Loading

        /// <summary>
        /// Sprites cloned from an atlas carry a "(Clone)" suffix. Keys use the text before the
        /// first '('. Two sprites sharing that prefix would make Add throw. The copies draw from
        /// the atlas, so its handle is released only in Dispose.
        /// </summary>
        private async Task LoadSprites()
        {
            atlasHandle = Addressables.LoadAssetAsync<SpriteAtlas>(atlasPath);
            SpriteAtlas atlas = await atlasHandle.Task;
            Sprite[] atlasSprites = new Sprite[atlas.spriteCount];
            atlas.GetSprites(atlasSprites);
            for (int i = 0; i < atlasSprites.Length; i++) {
                sprites.Add(atlasSprites[i].name.Split('(', StringSplitOptions.None)[0], atlasSprites[i]);
            }
        }

        private async void Load()
        {
            AsyncOperationHandle<TextAsset> handle = Addressables.LoadAssetAsync<TextAsset>(gamedataPath);
            // The text is read out before the handle is released.
            GameData data = JsonUtility.FromJson<GameData>((await handle.Task).text);
            handle.Release();
            // Dictionary.Add throws on a duplicate Id.
            LoadData(items, data.Items);
            LoadData(mutations, data.Mutations);
            LoadData(characteristics, data.Characteristics);
            LoadData(traits, data.Traits);
            hintView = UnityEngine.Object.Instantiate(await loader.GetAsset(hintPath)).GetComponentInChildren<HintView>();
            await LoadSprites();

            playerModule = world.GetModule<PlayerModule>();
            uiModule = world.GetModule<UiModule>();
            saveModule = world.GetModule<SaveModule>();
            locModule = world.GetModule<Localization.LocModule>();
            // Polls once per second until both the save and UI modules report loaded.
            while (!saveModule.Loaded || !uiModule.Loaded) {
                await Task.Delay(1000);
            }
            lvlIndex = saveModule.Data.DayId;
            // Replaces the set with the bans restored from the save.
            allBanTraits = new HashSet<int>(saveModule.Data.BannedTraits);

            playerModule.OnLevelLoad(this);

            foreach (KeyValuePair<int, ItemData> i in items) {
                if (!playerModule.Contains(i.Value)) {
                    remainItems.Add(i.Key);
                }
            }

            isRandom = !saveModule.Data.StoryMode;
            isHardMode = saveModule.Data.IsHardMode;
            // Example: a saved DayId of 2 with a saved Last queues StoryModeLevels from index 3;
            // without Last, from index 2.
            if (!isRandom) {
                // Completed days are skipped, and a day restored as Current is not queued again.
                for (int i = saveModule.Data.Last == null ? lvlIndex : lvlIndex + 1; i < data.StoryModeLevels.Count; i++) {
                    levels.Enqueue(data.StoryModeLevels[i]);
                }
            }

            isLastWin = saveModule.Data.IsLastWin;
            Current = saveModule.Data.Last;

            saveModule.AddObserver(this);
            // Opens the cutscene when no level was saved, or resumes the saved level; Loaded is
            // set only after that.
            LoadDay();
            Loaded = true;
        }

        private void LoadData<T>(Dictionary<int, T> dict, List<T> list) where T : AbstractData
        {
            foreach (T item in list) {
                dict.Add(item.Id, item);
            }
        }

        public override void Dispose()
        {
            base.Dispose();
            loader.Clear();
            // Released last, since every stored sprite comes from this atlas.
            atlasHandle.Release();
        }

        #endregion
    }
}
