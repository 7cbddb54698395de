/*
 * Shows the PageView children one after another. Open queues every page, including inactive ones,
 * and opens the first. Each page's end-of-close callback calls ShowNext, until the queue is empty.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Features.UI.Popup
{
    public sealed class PopupView : MonoBehaviour
    {
        private Queue<PageView> pages = new();
        private PageView[] allPages;
        
        private void Awake()
        {
            if (allPages == null)
            {
                Init();
            }
        }
        
        private void Init()
        {
            allPages = GetComponentsInChildren<PageView>(true);
            
            foreach (var page in allPages)
            {
                page.Init(this);
            }
        }

        public void Open()
        {
            pages.Clear();
            // Open can run before Awake on an inactive object, so the pages are set up here if
            // Awake has not done it.
            if (allPages == null)
            {
                Init();
            }
            pages = new Queue<PageView>(allPages);
            ShowNext();
        }

        public void ShowNext()
        {
            if (pages.Count > 0)
            {
                pages.Dequeue().Open();
            }
        }
    }
}
