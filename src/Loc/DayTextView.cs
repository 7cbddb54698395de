/*
 * Localized text view that adds the save data's day number, counted from one, after the translated
 * string.
 */
using Features.Localization;
using Features.Modules;
using Features.Save;
using TMPro;

namespace Features.Loc
{
    public sealed class DayTextView : LocalizedTextView
    {
        private SaveModule saveModule;
        
        protected override void Awake()
        {
            base.Awake();
            saveModule = GameManager.Get<SaveModule>();
        }
        
        public override void SetText(string value)
        {
            // DayId counts from zero, so value "X" with DayId 2 gives "X 3".
            text.text = string.Format("{0} {1}", value, saveModule.Data.DayId + 1);
        }
    }
}
