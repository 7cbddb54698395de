/*
 * Plain data records that LevelModule reads from the game data JSON with JsonUtility. Every record
 * has an Id and an Icon. LevelModule indexes each list by Id, and the integer lists in items and
 * mutations hold Ids of characteristics and traits. Icon is a key into the sprite dictionary built
 * from the atlas.
 */
using System.Collections.Generic;

namespace Features.Level
{
    public abstract class AbstractData
    {
        public string Icon;
        public int Id;
    }

    [System.Serializable]
    public class ItemData : AbstractData
    {
        public List<int> Characteristics = new List<int>();
    }

    [System.Serializable]
    public class MutationData : AbstractData
    {
        public string Skin;
        public string WinScene;
        public string LoseScene;
        public List<int> Traits = new List<int>();
        public List<int> Characteristics = new List<int>();
    }

    public abstract class AbstractTraitData : AbstractData
    {
        public string Name;
        public string Description;
    }

    [System.Serializable]
    public class CharacteristicData : AbstractTraitData { }

    [System.Serializable]
    public class TraitData : AbstractTraitData { }

    public class GameData
    {
        public List<ItemData> Items = new List<ItemData>();
        public List<MutationData> Mutations = new List<MutationData>();
        public List<CharacteristicData> Characteristics = new List<CharacteristicData>();
        public List<TraitData> Traits = new List<TraitData>();
        public List<LevelData> StoryModeLevels = new List<LevelData>();
    }

    [System.Serializable]
    public class LevelData
    {
        public string Prefab;
        public string StartDialogue;
        /// <summary>
        /// -1 means no fixed seed, and StartDay then replaces it with a hash of the current UTC
        /// time.
        /// </summary>
        public int Seed = -1;
    }
}
