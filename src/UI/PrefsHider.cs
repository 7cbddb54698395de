/*
 * Each time it is enabled, shows target only if the key's presence in PlayerPrefs matches hasKey,
 * and hides it otherwise.
 */
using UnityEngine;

namespace Features.UI
{
    public class PrefsHider : MonoBehaviour
    {
        [SerializeField] private string key = "Index";
        [SerializeField] private GameObject target;
        [SerializeField] private bool hasKey;

        private void OnEnable()
        {
            target.SetActive(hasKey == PlayerPrefs.HasKey(key));
        }
    }
}
