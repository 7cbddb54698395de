/*
 * Every frame, the link under the mouse is looked up and its index assigned to Index, whose setter
 * restores the old link's colour and highlights the new one. A click sends the hovered id to
 * LevelModule.AddLinkedItem and paints the link clickedColor. The parent Window's OnFocus event,
 * subscribed in UpdateView and removed in OnDisable, decides when the clicked set is emptied.
 */
using System;
using System.Collections.Generic;
using Features.Level;
using Features.Modules;
using TMPro;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.Serialization;
using UnityEngine.UI;

namespace Features.UI
{
    /// <summary>
    /// Highlights TextMeshPro links under the mouse and reports clicked link IDs to the level
    /// module. Each link id can be clicked once until the window loses focus.
    /// </summary>
    public class TextLinkBtn : ModuleProvider<LevelModule>, IPointerClickHandler
    {
        [SerializeField] protected Color highlightColor = Color.yellow;
        [SerializeField] protected Color clickedColor = Color.gray;
        
        protected Color originalColor;
        protected TMP_Text tmpText;
        /// <summary>
        /// -1 means no link is under the pointer; link keeps the last link looked up, so it is read
        /// only while index is not -1.
        /// </summary>
        protected int index;
        protected TMP_LinkInfo link;
        protected Window current;
        protected HashSet<string> clicked = new();
        
        protected int Index
        {
            get => index;
            set
            {
                // Returning when the value is unchanged stops a steady hover from recolouring the
                // mesh every frame.
                if (index == value)
                {
                    return;
                }
            
                // A link that has been clicked keeps its clicked colour, so hover changes leave
                // the links in the clicked set as they are.
                if (!IsClicked()) ColorLink(originalColor);
            
                index = value;
            
                if (index != -1)
                {
                    link = tmpText.textInfo.linkInfo[index];
                }
            
                if (!IsClicked()) ColorLink(highlightColor);
            }
        }
        
        /// <summary>
        /// Keyed by link id, since the indices start again at 0 in every new text.
        /// </summary>
        protected bool IsClicked() => index != -1 && clicked.Contains(link.GetLinkID());

        protected virtual void Awake()
        {
            current = GetComponentInParent<Window>();
            tmpText = GetComponent<TMP_Text>();
            originalColor = tmpText.color;
        }

        protected override void UpdateView()
        {
            current.OnFocus += OnFocus;
            // Applies the window's present focus at once, so a window that is already unfocused
            // empties the set on subscribe.
            OnFocus(current.IsFocused);
        }

        protected virtual void OnFocus(bool focused)
        {
            if (!focused)
            {
                Reset();
            }
        }

        protected virtual void Update()
        {
            CheckHover();
        }

        protected virtual void Reset()
        {
            clicked.Clear();
        }
        
        protected virtual void CheckHover()
        {
            // FindIntersectingLink returns -1 when the mouse is over no link.
            Index = TMP_TextUtilities.FindIntersectingLink(tmpText, UnityEngine.Input.mousePosition, null);
        }
        
        protected virtual void ColorLink(Color color)
        {
            if (index == -1)
            {
                return;
            }
            
            // Walks the link's characters from its first index; characters that are not visible,
            // such as spaces, have no quad, so they are skipped.
            for (var i = 0; i < link.linkTextLength; i++)
            {
                var charIndex = link.linkTextfirstCharacterIndex + i;
                
                if (tmpText.textInfo.characterInfo[charIndex].isVisible)
                {
                    SetCharacterColor(charIndex, color);
                }
            }
        
            // Only vertex colours changed, so only Colors32 is sent to the mesh; without this call
            // the new colours would not show.
            tmpText.UpdateVertexData(TMP_VertexDataUpdateFlags.Colors32);
        }

        protected virtual void SetCharacterColor(int charIndex, Color color)
        {
            var charInfo = tmpText.textInfo.characterInfo[charIndex];
            var meshIndex = charInfo.materialReferenceIndex;
            var vertexIndex = charInfo.vertexIndex;
            var colors = tmpText.textInfo.meshInfo[meshIndex].colors32;
            
            // Each visible character is a quad of four vertices starting at vertexIndex; for
            // example, vertexIndex 8 colours vertices 8 to 11.
            for (var i = 0; i < 4; i++)
            {
                colors[vertexIndex + i] = color;
            }
        }
        
        public virtual void OnPointerClick(PointerEventData eventData)
        {
            // Clicks away from links and repeat clicks on an id already in the set do nothing.
            if (index == -1 || IsClicked())
            {
                return;
            }

            Debug.Log("Клик по ссылке: " + link.GetLinkText() + ", ID: " + link.GetLinkID());
            
            module.AddLinkedItem(link.GetLinkID());
            
            // The id is recorded so that later hover changes leave the clicked colour in place.
            clicked.Add(link.GetLinkID());
            ColorLink(clickedColor);
        }

        protected virtual void OnDisable()
        {
            current.OnFocus -= OnFocus;
        }
    }
}
