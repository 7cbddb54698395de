/*
 * Tests three loaders over Addressables assets: a CSV table read one language column at a time, a
 * capacity-bounded asset cache, and a cache that instantiates prefabs. The Load helper fetches an
 * asset straight through Addressables. Comparing its result with a cached one shows whether the
 * loader still holds that asset: the same object means it is held, and a new object means it was
 * released.
 */
using System.Threading.Tasks;
using Features.Loading;
using Features.Localization;
using UnityEngine;
using UnityEngine.AddressableAssets;
using Xunit;

namespace Features.Tests
{
    public class LoaderTests : Game
    {
        /// <summary>
        /// Releases the handle before reading Result, so this call adds no hold of its own.
        /// </summary>
        private static T Load<T>(string key) where T : Object
        {
            var handle = Addressables.LoadAssetAsync<T>(key);
            handle.Release();
            return handle.Result;
        }

        [Fact]
        public void CsvGivesTheColumnOfTheLanguageAndAMissingKeyGivesTheKey()
        {
            var csv = new CsvLoader();
            // A file saved with a newline after its last line reads the same.
            csv.Load(Load<TextAsset>("Assets/Features/Loc/Data/uiText.csv").text + "\n", Language.English);
            // A key absent from the table comes back unchanged, not as null or empty.
            Assert.Equal(("Start", "no such key"), (csv.GetString("start"), csv.GetString("no such key")));
            csv.Load(Load<TextAsset>("Assets/Features/Loc/Data/uiText.csv").text, Language.Russian);
            Assert.Equal("Старт", csv.GetString("start"));

            // The added trailing newline must not add an empty line to the result.
            var lines = csv.GetText(new TextAsset(Load<TextAsset>("Assets/Features/Loc/Data/win0.csv").text + "\n"), Language.English);
            Assert.Equal(new[] { "<title:Hunt>The hunt went well! Nobody knew you.", "Rest until tomorrow." }, lines);
        }

        [Fact]
        public async Task AssetLoaderCachesDropsPastCapacityAndClearReleasesEveryHandle()
        {
            string Day(int n) => $"Assets/Features/Loc/Data/day{n}.csv";
            // Capacity 2. Day(1) is requested twice, but the second request must return the cached
            // object.
            var loader = new AssetLoader<TextAsset>(2);
            var first = await loader.GetAsset(Day(1));
            Assert.Same(first, await loader.GetAsset(Day(1)));
            await loader.GetAsset(Day(2));
            var third = await loader.GetAsset(Day(3));
            await loader.GetAsset(Day(4));

            // After four distinct keys the test expects only the oldest, Day(1), to be gone.
            Assert.Equal((false, true, true, true), (loader.Contains(Day(1)), loader.Contains(Day(2)), loader.Contains(Day(3)), loader.Contains(Day(4))));
            // Even after being dropped, Day(1) is still the same object, so dropping it did not
            // release its handle.
            Assert.Same(first, Load<TextAsset>(Day(1)));

            loader.Clear();
            Assert.False(loader.Contains(Day(1)));
            // A new object after Clear shows that the handles of both dropped and kept entries
            // were released.
            Assert.NotSame(first, Load<TextAsset>(Day(1)));
            Assert.NotSame(third, Load<TextAsset>(Day(3)));
        }

        [Fact]
        public async Task ObjectLoaderMakesOneObjectAKeyAndReleasesEveryPrefab()
        {
            const string picture = "Assets/Features/UI/Cutscenes/Prefabs/StartCutscene";
            const string hint = "Assets/Features/UI/Prefabs/HintView";
            // An outside handle on the prefab, released only just before Clear.
            var held = Addressables.LoadAssetAsync<GameObject>(picture + ".prefab");
            var loader = new ObjectLoader<Transform>(2);
            var one = await loader.GetAsset(picture);
            Assert.Same(one, await loader.GetAsset(picture));
            await loader.GetAsset(hint);
            // A key with the ".prefab" extension is a separate entry from the same path without
            // it.
            await loader.GetAsset(picture + ".prefab");
            await loader.GetAsset(hint + ".prefab");
            Assert.Equal((false, true), (loader.Contains(picture), loader.Contains(picture + ".prefab")));

            held.Release();
            loader.Clear();
            // With the outside handle and the loader's handles released, a fresh load yields a new
            // prefab object.
            Assert.NotSame(held.Result, Load<GameObject>(picture + ".prefab"));
        }
    }
}
