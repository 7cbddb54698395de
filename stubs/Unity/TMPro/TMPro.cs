// Stand-in for the Unity engine: TextMeshPro text with rich-text tags parsed into character, link and vertex colour info.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace TMPro
{
    /// <summary>A text whose tags are parsed into textInfo. Layout is one line, one unit per shown character.</summary>
    public abstract class TMP_Text : MonoBehaviour
    {
        public Color color = Color.white;
        [SerializeField] private string content;
        private TMP_TextInfo info;
        private string parsed;

        public string text
        {
            get => content;
            set => content = value;
        }

        /// <summary>The shown characters and links; the vertex colours go back to the text colour when the text changes.</summary>
        public TMP_TextInfo textInfo
        {
            get
            {
                if (info == null || parsed != content)
                {
                    parsed = content;
                    info = new TMP_TextInfo(content ?? "", color, info);
                }
                return info;
            }
        }

        /// <summary>The text without its tags, as shown.</summary>
        public string GetParsedText() => new string(textInfo.characterInfo.Take(textInfo.characterCount).Select(c => c.character).ToArray());

        /// <summary>Uploads the mesh of the current text; colours written into meshInfo stay.</summary>
        public void UpdateVertexData(TMP_VertexDataUpdateFlags flags) => _ = textInfo;
    }

    public class TextMeshProUGUI : TMP_Text
    {
    }

    [Flags]
    public enum TMP_VertexDataUpdateFlags
    {
        None = 0,
        Colors32 = 16,
        All = 255,
    }

    public struct TMP_CharacterInfo
    {
        public char character;
        public bool isVisible;
        public int vertexIndex;
        public int materialReferenceIndex;
    }

    public struct TMP_LinkInfo
    {
        public int linkTextfirstCharacterIndex;
        public int linkTextLength;
        internal string id;
        internal string linkText;

        public string GetLinkID() => id;

        public string GetLinkText() => linkText;
    }

    public struct TMP_MeshInfo
    {
        public Color32[] colors32;
    }

    /// <summary>What the text shows: its characters (4 vertices each), links and vertex colours.</summary>
    public class TMP_TextInfo
    {
        public int characterCount;
        public TMP_CharacterInfo[] characterInfo;
        public int linkCount;
        public TMP_LinkInfo[] linkInfo;
        public TMP_MeshInfo[] meshInfo;

        /// <summary>`&lt;link="id"&gt;`…`&lt;/link&gt;` makes a link (an open one runs to the end); every other `&lt;…&gt;` is a tag and not shown.
        /// As in TMP, the arrays of the previous info are reused and only grow.</summary>
        internal TMP_TextInfo(string text, Color color, TMP_TextInfo previous)
        {
            var chars = new List<TMP_CharacterInfo>();
            var links = new List<TMP_LinkInfo>();
            var open = -1;
            for (var i = 0; i < text.Length; i++)
            {
                var end = text[i] == '<' ? text.IndexOf('>', i) : -1;
                if (end < 0)
                {
                    chars.Add(new TMP_CharacterInfo { character = text[i], isVisible = !char.IsWhiteSpace(text[i]), vertexIndex = 4 * chars.Count });
                    continue;
                }
                var tag = text.Substring(i + 1, end - i - 1);
                if (tag.StartsWith("link=", StringComparison.OrdinalIgnoreCase))
                {
                    Close(links, open, chars);
                    open = links.Count;
                    links.Add(new TMP_LinkInfo { id = tag.Substring(5).Trim('"', '\''), linkTextfirstCharacterIndex = chars.Count });
                }
                else if (tag.Equals("/link", StringComparison.OrdinalIgnoreCase))
                {
                    Close(links, open, chars);
                    open = -1;
                }
                i = end;
            }
            Close(links, open, chars);
            characterInfo = Reuse(previous?.characterInfo, chars);
            characterCount = chars.Count;
            linkInfo = Reuse(previous?.linkInfo, links);
            linkCount = links.Count;
            var colors = Reuse(previous?.meshInfo[0].colors32, Enumerable.Repeat((Color32)color, 4 * chars.Count).ToList());
            meshInfo = new[] { new TMP_MeshInfo { colors32 = colors } };
        }

        private static T[] Reuse<T>(T[] old, List<T> items)
        {
            var array = old != null && old.Length >= items.Count ? old : new T[items.Count];
            items.CopyTo(array);
            return array;
        }

        private static void Close(List<TMP_LinkInfo> links, int open, List<TMP_CharacterInfo> chars)
        {
            if (open < 0)
            {
                return;
            }
            var link = links[open];
            link.linkTextLength = chars.Count - link.linkTextfirstCharacterIndex;
            link.linkText = new string(chars.Skip(link.linkTextfirstCharacterIndex).Select(c => c.character).ToArray());
            links[open] = link;
        }
    }

    public static class TMP_TextUtilities
    {
        /// <summary>The index of the link holding the character under position.x (one unit per character), else -1.</summary>
        public static int FindIntersectingLink(TMP_Text text, Vector3 position, Camera camera)
        {
            var index = (int)Math.Floor(position.x);
            var info = text.textInfo;
            for (var i = 0; i < info.linkCount; i++)
            {
                var link = info.linkInfo[i];
                if (index >= link.linkTextfirstCharacterIndex && index < link.linkTextfirstCharacterIndex + link.linkTextLength)
                {
                    return i;
                }
            }
            return -1;
        }
    }
}
