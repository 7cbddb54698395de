/*
 * A click stores val under key in PlayerPrefs as an integer.
 */
using UnityEngine;

namespace Features.UI
{
    public class PrefsBtn : AbstractButton
    {
        [SerializeField] private string key;
        [SerializeField] private int val;

        protected override void OnClick()
        {
            PlayerPrefs.SetInt(key, val);
        }
    }
}
