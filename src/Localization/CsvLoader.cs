using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace Features.Localization
{
    public class CsvLoader
    {
        private readonly char row_separator = '\n';
        private readonly char line_separator = ';';
        private readonly Dictionary<string, string> localizedPair = new();

        public void Load(string content, Language key)
        {
            var index = (int) key + 1;
            
            var lines = content.TrimEnd(row_separator).Split(row_separator).ToList();
            
            foreach (var t in lines)
            {
                var list = t.Split(line_separator);
                localizedPair[list[0]] = list[index];
            }
        }

        public List<string> GetText(TextAsset asset, Language key)
        {
            var newLine = new List<string>();
            var lines = asset.text.TrimEnd(row_separator).Split(row_separator).ToList();
            
            lines.ForEach((line) => newLine.Add(line.Split(line_separator)[(int)key])); 
            
            return newLine;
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
