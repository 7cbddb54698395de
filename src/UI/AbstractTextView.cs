using TMPro;
using UnityEngine;

namespace Features.UI
{
    /// <summary>
    /// A view writing through the TextMeshProUGUI on its object.
    /// </summary>
    [RequireComponent(typeof(TextMeshProUGUI))]
    public abstract class AbstractTextView : MonoBehaviour
    {
        protected TextMeshProUGUI text;

        protected virtual void Awake()
        {
            text = GetComponent<TextMeshProUGUI>();
        }
    }
}
