/*
 * Hint entry that, when selected, passes its item to the module's SelectItem.
 */
namespace Features.Level
{
    public sealed class ItemView : AbstractHintView<ItemData>
    {
        protected override void SelectData()
        {
            module.SelectItem(data);
        }
    }
}
