/*
 * When enabled, opens the popup only if the key's presence in PlayerPrefs matches hasKey; for
 * example, hasKey false opens it only while the key is absent.
 */
using UnityEngine;
using Features.UI.Popup;

namespace Features.UI
{
    public class PopupPrefs : MonoBehaviour
    {
        [SerializeField] private string key = "Index";
        [SerializeField] private bool hasKey;
        
        [SerializeField] private PopupView popupView;

        private void OnEnable()
        {
            if (PlayerPrefs.HasKey(key) == hasKey)
            {
                popupView.Open();
            }
        }
    }
}
