using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace Features.Localization
{
    public class CsvLoader
    {
        private readonly char row_separator = '\n';
        private readonly char column_separator = ';';
        private readonly Dictionary<string, string> localizedPair = new();

        public void Load(string content, Language key)
        {
            var index = (int) key + 1;
            
            var lines = content.TrimEnd(row_separator).Split(row_separator).ToList();
            
            foreach (var line in lines)
            {
                var columns = line.Split(column_separator);
                localizedPair[columns[0]] = columns[index];
            }
        }

        public List<string> GetText(TextAsset asset, Language key)
        {
            var texts = new List<string>();
            var lines = asset.text.TrimEnd(row_separator).Split(row_separator).ToList();
            
            lines.ForEach((line) => texts.Add(line.Split(column_separator)[(int)key])); 
            
            return texts;
        }

        public string GetString(string id)
        {
            if (!localizedPair.ContainsKey(id))
            {
                #if UNITY_EDITOR
                
                Debug.LogError($"CsvLoader::GetString {id} has no key");
                
                #endif
                
                return id;
            }
            
            return localizedPair[id];
        }
    }
}
