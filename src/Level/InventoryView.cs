/*
 * View that spawns one entry through the base Spawn for each item in the module's Items
 * collection.
 */
namespace Features.Level
{
    public sealed class InventoryView : AbstractDataView<ItemData>
    {
        protected override void UpdateView()
        {
            foreach (ItemData i in module.Items)
            {
                Spawn(i);
            }
        }
    }
}
