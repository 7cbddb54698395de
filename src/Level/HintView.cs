/*
 * Tooltip panel that lists characteristic or trait entries for the current selection. LevelModule
 * calls Reset, then AddHint once per entry, then sets Selected. Selected plays the open or close
 * animation only when its value actually changes. Entries come from a StackPool over the category
 * prefab, are parented under the panel, and are deactivated on Reset. The panel moves to the mouse
 * only on Reset, not every frame.
 */
using Features.Modules;
using Features.Spawner;
using UnityEngine;

namespace Features.Level
{
    [RequireComponent(typeof(RectTransform))]
    public sealed class HintView : ModuleProvider<LevelModule>
    {
        private readonly System.Collections.Generic.List<GameObject> spawned = new System.Collections.Generic.List<GameObject>();
        [SerializeField] private Vector2 offset = new Vector2(10, 10);

        [SerializeField] private GameObject parent;
        [SerializeField] private GameObject category;
        [SerializeField] private RectTransform canvasRect;
        private StackPool pool;
        private RectTransform rectTransform;
        private bool selected;
        private Animation.WindowAnimationController animator;

        public bool Selected {
            get => selected;
            set {
                if (selected != value) {
                    selected = value;
                    if (selected) {
                        OnSelect();
                    } else {
                        OnDeselect();
                    }
                }
            }
        }

        private void Awake()
        {
            pool = new StackPool(category, parent.transform);
            canvasRect = GetComponent<RectTransform>();
            rectTransform = parent.GetComponent<RectTransform>();
            animator = rectTransform.GetComponent<Animation.WindowAnimationController>();
            // The panel starts inactive until the animation controller is asked to show it.
            parent.SetActive(false);
        }

        private void UpdatePos()
        {
            // A null camera converts the mouse position for a screen-space overlay canvas. The
            // panel moves only when the conversion succeeds.
            if (RectTransformUtility.ScreenPointToLocalPointInRectangle(canvasRect, UnityEngine.Input.mousePosition, null, out var pos)) {
                // Subtracting rect.min shifts by the panel's pivot-relative lower-left corner, and
                // offset then moves it 10 units left and down by default.
                rectTransform.anchoredPosition = pos - rectTransform.rect.min - offset;
            }
        }

        public void Reset()
        {
            UpdatePos();
            // Entries are only deactivated; the pool still holds them.
            spawned.ForEach(s => s.SetActive(false));
            spawned.Clear();
        }

        public void AddHint(AbstractTraitData data, Sprite icon)
        {
            GameObject spawn = pool.Spawn();
            spawn.GetComponent<CategoryView>().Init(data.Name, icon);
            spawned.Add(spawn);
        }

        private void OnSelect()
        {
            animator.StartAnimation();
        }

        private void OnDeselect()
        {
            animator.EndAnimation();
        }
    }
}
