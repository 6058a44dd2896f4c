/*
 * Defines an attached boolean property that fills a ComboBox with enum members when set to true,
 * provided its DataContext is an AttributeDataViewModel. The members come from the enum type of
 * that model's current value. Coating and FoilType members are paired with display names fetched
 * from the repository registered as "LocalContext", and other enums pair each member with its
 * ToString text. The pairs go into a SortedDictionary, so the items are key/value pairs in
 * ascending key order.
 */
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using Microsoft.Practices.ServiceLocation;
using Melradex.Software.Cad.SheetMetal.DataEditor.Infrastructure.Constants;
using Melradex.Software.Cad.SheetMetal.DataEditor.Infrastructure.Interfaces;

namespace Melradex.Software.Cad.SheetMetal.DataEditor.ModuleWorkspace.Utility
{
    public class AutoGenerateEnumList
    {
        /// <summary>
        /// The callback runs only when the value changes, so the list is filled when the property
        /// becomes true; a later DataContext change does not refill it.
        /// </summary>
        public static readonly DependencyProperty ValueProperty = DependencyProperty.RegisterAttached("Value",
            typeof(bool), typeof(AutoGenerateEnumList), new UIPropertyMetadata(EnumListChanging));

        public static void SetValue(DependencyObject element, bool value)
        {
            element.SetValue(ValueProperty, value);
        }

        public static bool GetValue(DependencyObject element)
        {
            return (bool)element.GetValue(ValueProperty);
        }

        public override string ToString()
        {
            return base.ToString();
        }

        private static void EnumListChanging(object source, DependencyPropertyChangedEventArgs e)
        {
            var comboBox = source as ComboBox;
            // Setting the property back to false leaves the current items in place.
            if (comboBox != null && (bool)comboBox.GetValue(ValueProperty))
            {
                // The DataContext must already be an AttributeDataViewModel whose Value is a
                // non-null enum, or the cast, GetType or Enum.GetValues call throws.
                var attributeDataViewModel = (AttributeDataViewModel)comboBox.DataContext;
                // This plain list of enum values stays only when the definition is null; otherwise
                // one of the branches below replaces it.
                comboBox.ItemsSource = System.Enum.GetValues(attributeDataViewModel.Value.GetType());

                if (attributeDataViewModel.AttributeDefinition != null && attributeDataViewModel.Value != null)
                {

                    if (attributeDataViewModel.Value is Coating)
                    {
                        // Keys sort by the enum's underlying numeric value, so the list follows
                        // the numbers, not declaration or name order.
                        var dict = new SortedDictionary<Coating,string>();
                        var items = System.Enum.GetValues(attributeDataViewModel.Value.GetType());
                        foreach (Coating item in items)
                        {
                            // The repository is resolved through the service locator again for
                            // every member.
                            var name = ServiceLocator.Current.GetInstance<IRepository>("LocalContext").GetNameForBitmaskValue(item);                            
                            dict.Add(item, name);
                        }
                        comboBox.ItemsSource = dict;
                        return;
                    }

                    if (attributeDataViewModel.Value is FoilType)
                    {
                        var dict = new SortedDictionary<FoilType, string>();
                        var items = System.Enum.GetValues(attributeDataViewModel.Value.GetType());
                        foreach (FoilType item in items)
                        {
                            var name = ServiceLocator.Current.GetInstance<IRepository>("LocalContext").GetNameForBitmaskValue(item);
                            dict.Add(item, name);
                        }
                        
                        comboBox.ItemsSource = dict;
                        return;
                    }

                    {
                        // With object keys, the default comparer compares the boxed values, which
                        // works because all keys are of one enum type and enums implement
                        // IComparable.
                        var dict = new SortedDictionary<object, string>();                        
                        var items = System.Enum.GetValues(attributeDataViewModel.Value.GetType());
                        foreach (var item in items)
                        {
                            dict.Add(item, item.ToString());
                        }
                        comboBox.ItemsSource = dict;
                    }

                }
            }
        }
    }
}
