/*
 * Button for one characteristic option in one of two slots (itemId 0 or 1). A click records the
 * choice in LevelModule and highlights the button. While selected, the button listens to that
 * slot's module event and deselects itself when it fires. Init restores the highlight from the
 * module's stored choice, which matters when buttons are reused.
 */
using Features.Modules;
using UnityEngine;
using UnityEngine.UI;

namespace Features.Level
{
    [RequireComponent(typeof(Button))]
    public class CharacteristicSelector : CategoryView
    {
        Button button;
        int id;
        int itemId;
        Color selectCol = Color.yellow;
        Color originalCol = Color.white;
        LevelModule module;
        bool selected;

        private void Awake()
        {
            button = GetComponent<Button>();
            module = GameManager.Get<LevelModule>();
        }

        /// <summary>
        /// OnDisable drops the slot subscription, so a button that is still selected subscribes
        /// again here.
        /// </summary>
        private void OnEnable()
        {
            if (selected)
            {
                OnSelect();
            }
            button.onClick.AddListener(OnClick);
        }

        /// <summary>
        /// Example: itemId 1 with module.SecondCharacteristic equal to id marks the button
        /// selected; any other pairing deselects it if it was selected.
        /// </summary>
        public void Init(string textVal, Sprite icon, int id, int itemId)
        {
            Init(textVal, icon);
            this.id = id;
            this.itemId = itemId;
            if (
                (itemId == 0 && module.FirstCharacteristic == id) ||
                (itemId == 1 && module.SecondCharacteristic == id)
                )
            {
                // A reused button left selected has already subscribed again in OnEnable.
                if (!selected) OnSelect();
            }
            else if (selected)
            {
                OnDeselect();
            }
        }

        public void OnClick()
        {
            module.SelectCharacteristic(id, itemId);
            // The module event deselects the slot's earlier choice. Selecting after the call keeps
            // this one from clearing itself.
            OnSelect();
        }

        /// <summary>
        /// The button is disabled while selected, so clicking the same choice again does nothing.
        /// </summary>
        private void OnSelect()
        {
            selected = true;
            button.image.color = selectCol;
            button.enabled = !selected;
            if (itemId == 0)
            {
                module.OnFirstCharacteristic += OnDeselect;
            }
            else
            {
                module.OnSecondCharacteristic += OnDeselect;
            }
        }

        /// <summary>
        /// Unsubscribes itself, since it runs from the slot event and is needed only once per
        /// selection.
        /// </summary>
        private void OnDeselect()
        {
            selected = false;
            button.image.color = originalCol;
            button.enabled = !selected;
            if (itemId == 0)
            {
                module.OnFirstCharacteristic -= OnDeselect;
            }
            else
            {
                module.OnSecondCharacteristic -= OnDeselect;
            }
        }

        /// <summary>
        /// Removes the slot handler only when selected, because only then was it added.
        /// </summary>
        private void OnDisable()
        {
            if (selected)
            {
                if (itemId == 0)
                {
                    module.OnFirstCharacteristic -= OnDeselect;
                }
                else
                {
                    module.OnSecondCharacteristic -= OnDeselect;
                }
            }
            button.onClick.RemoveListener(OnClick);
        }
    }
}
