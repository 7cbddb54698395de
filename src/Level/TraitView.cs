/*
 * Hint entry for a trait or characteristic that, when selected, passes its data to the module's
 * SelectTrait.
 */
namespace Features.Level
{
    public sealed class TraitView : AbstractHintView<AbstractTraitData>
    {
        protected override void SelectData()
        {
            module.SelectTrait(data);
        }
    }
}
