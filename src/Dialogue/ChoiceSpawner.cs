/*
 * Turns each choice that the parent DialogueController raises through OnChoiceAdd into a pooled
 * button showing the choice text. A click asks the controller to accept that choice, and when it
 * does, every button is hidden, stripped of listeners and dropped from the list. Disabling the
 * spawner clears the buttons the same way and unsubscribes.
 */
using System.Collections.Generic;
using Features.Spawner;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace Features.Dialogue
{
    public sealed class ChoiceSpawner : MonoBehaviour
    {
        [SerializeField] private Transform choiceGrid;
        [SerializeField] private Button choiceBtn;

        private DialogueController controller;
        private Pool choicePool;
        private List<Button> choices = new();
        
        private void Awake()
        {
            controller = GetComponentInParent<DialogueController>();
            
            choicePool = new Pool(choiceBtn.gameObject, choiceGrid, 0, 
                new List<GameObject>() {choiceBtn.gameObject}, false);
        }

        private void OnEnable()
        {
            controller.OnChoiceAdd += AddChoice;
        }

        private void AddChoice(string content, int nextIndex)
        {
            var btn = choicePool.Spawn().GetComponent<Button>();

            btn.GetComponent<TextMeshProUGUI>().text = content;
            // The lambda captures this choice's nextIndex, and ClearChoices removes it, so a
            // button spawned again later does not keep an old target.
            btn.onClick.AddListener(() => OnChoiceClick(nextIndex));
            choices.Add(btn);

            // Selection goes back to the first choice after every add, so the UI selection starts
            // at the top of the list.
            choices[0].Select();
        }

        private void OnChoiceClick(int id)
        {
            if (controller.ChoiceSelected(id))
            {
                ClearChoices();
            }
        }
        
        private void ClearChoices()
        {
            choices.Reverse();
            
            foreach (var btn in choices)
            {
                btn.gameObject.SetActive(false);
                btn.onClick.RemoveAllListeners();
            }

            choices.Clear();
        }

        private void OnDisable()
        {
            ClearChoices();

            controller.OnChoiceAdd -= AddChoice;
        }
    }
}
