/*
 * Wraps one IDefaultToolPair for display. It exposes the item's sheet, piston and die, and each
 * returns null while no item is set. When properties are taken from the item, all three are pushed
 * through OnItemPropertyChanged. That method maps an item property name to the wrapper property of
 * the same meaning and raises its change notification.
 */
namespace Melradex.Software.Cad.SheetMetal.DataEditor.ModuleWorkspace.ViewModels.Items
{
    using BaseClasses;
    using Infrastructure.Interfaces;
    using Microsoft.Practices.Prism.Mvvm;
    using System;

    public class DefaultToolPairViewModel : CollectionItemViewModel<IDefaultToolPair>
    {
        // --- Constructor(s) ---
        public DefaultToolPairViewModel()
        {
        }

        // --- Property(es) ---
        public ISheet Sheet
        {
            // Guards on HasItem, so bindings read null instead of touching a missing item.
            get { return HasItem ? Item.Sheet : null; }
        }

        public IToolPiston ToolPiston
        {
            get { return HasItem ? Item.ToolPiston : null; }
        }

        public IToolDie ToolDie
        {
            get { return HasItem ? Item.ToolDie : null; }
        }

        // --- Method(s) ---
        protected override void OnSetPropertiesFromItem()
        {
            // Nothing is announced while no item is set.
            if (HasItem)
            {
                OnItemPropertyChanged(() => Item.Sheet);
                OnItemPropertyChanged(() => Item.ToolPiston);
                OnItemPropertyChanged(() => Item.ToolDie);
            }
        }

        protected override void OnItemPropertyChanged(string itemPropertyName)
        {
            // Compares ordinal names extracted from the item's expressions, so a change to
            // Item.Sheet raises Sheet. Each match returns at once, and a name matching none of the
            // three raises nothing.
            string itemSheetPropertyName = PropertySupport.ExtractPropertyName(() => Item.Sheet);
            if (itemPropertyName.Equals(itemSheetPropertyName, StringComparison.Ordinal))
            {
                OnPropertyChanged(() => Sheet);
                return;
            }

            string itemToolPistonPropertyName = PropertySupport.ExtractPropertyName(() => Item.ToolPiston);
            if (itemPropertyName.Equals(itemToolPistonPropertyName, StringComparison.Ordinal))
            {
                OnPropertyChanged(() => ToolPiston);
                return;
            }

            string itemToolDiePropertyName = PropertySupport.ExtractPropertyName(() => Item.ToolDie);
            if (itemPropertyName.Equals(itemToolDiePropertyName, StringComparison.Ordinal))
            {
                OnPropertyChanged(() => ToolDie);
                return;
            }
        }
    }
}
