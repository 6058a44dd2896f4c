/*
 * Picks the data template for an attribute row by the runtime type of its current value. A bool
 * value gets BoolTemplate, any enum gets EnumTemplate and a string gets StringTemplate. Any other
 * type, a null item, a missing definition or a null value falls back to the base selector.
 */
using System.Windows;
using System.Windows.Controls;

namespace Melradex.Software.Cad.SheetMetal.DataEditor.ModuleWorkspace.Utility
{
    public class AttributeDataTypeTemplateSelector : DataTemplateSelector
    {

        public DataTemplate EnumTemplate { get; set; }
        public DataTemplate StringTemplate { get; set; }
        public DataTemplate BoolTemplate { get; set; }

        public AttributeDataTypeTemplateSelector()
        { }

        public override DataTemplate SelectTemplate(object item, DependencyObject container)
        {
            if (item != null)
            {
                // The cast throws InvalidCastException if the item is not an
                // AttributeDataViewModel.
                var attributeDataViewModel = (AttributeDataViewModel)item;
                var definition = attributeDataViewModel.AttributeDefinition;
                if (definition != null && attributeDataViewModel.Value != null)
                {
                    var type = attributeDataViewModel.Value.GetType();
                    if ((type == typeof(bool) || type == typeof(bool?)))
                    {
                        return BoolTemplate;
                    }
                    // The enum test runs after the bool test and before the string test, so each
                    // of the three types reaches exactly one template.
                    if (type.IsEnum)
                    {
                        return EnumTemplate;
                    }
                    if (type == typeof(string))
                    {
                        return StringTemplate;
                    }
                    return base.SelectTemplate(item, container);

                }
                return base.SelectTemplate(item, container);
            }
            return base.SelectTemplate(item, container);
        }
    }
}
