/*
 * Sets the icon and label of a UI entry; subclasses add more data through their own Init.
 */
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace Features.Level
{
    public class CategoryView : MonoBehaviour
    {
        [SerializeField] protected Image image;
        [SerializeField] protected TextMeshProUGUI text;

        public virtual void Init(string textVal, Sprite icon)
        {
            image.sprite = icon;
            text.text = textVal;
        }
    }
}
