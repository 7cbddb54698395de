/*
 * Text view that keeps a localization key and receives the translated string for it.
 */
using Features.UI;
using UnityEngine;

namespace Features.Localization
{    
    public class LocalizedTextView : AbstractTextView
    {
        [SerializeField, HideInInspector] private string key;

        public string Key => key;

        protected override void Awake()
        {
            base.Awake();

            // When no key is serialized, the text already in the component becomes the key.
            if (key == string.Empty)
            {
                key = text.text;
            }
        }
        
        public virtual void SetText(string value)
        {
            text.text = value;
        }
    }
}
