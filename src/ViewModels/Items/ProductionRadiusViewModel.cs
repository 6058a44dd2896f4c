/*
 * Edits a bending production radius entry through two text properties, a length and an angle.
 * Setters parse the typed text in system units and write it into the item. They take the item's
 * own validation message, or a localized parse error, as the property's error. The reverse path,
 * OnItemPropertyChanged, formats the item's values back into text. It writes the backing fields
 * directly, so refreshing from the item never writes the values back into it.
 */
using System;
using System.Linq.Expressions;
using Microsoft.Practices.Prism.Mvvm;
using Melradex.Software.Cad.SheetMetal.DataEditor.Infrastructure.BaseClasses;
using Melradex.Software.Cad.SheetMetal.DataEditor.Infrastructure.Interfaces;
using Melradex.Software.Cad.SheetMetal.DataEditor.ModuleWorkspace.ViewModels.BaseClasses;

namespace Melradex.Software.Cad.SheetMetal.DataEditor.ModuleWorkspace.ViewModels.Items
{
	public class ProductionRadiusViewModel : EditableCollectionItemViewModel<IMachineBendingProductionRadius>
	{
		#region Construction and Destruction

		/// <summary>
		/// The fields must be non-null before any setter runs, because each setter calls Equals on
		/// the current text. Registering both properties lets DataErrorInfoBehavior hold an error
		/// entry for each.
		/// </summary>
		public ProductionRadiusViewModel()
		{
			productionRadius = string.Empty;
			inclusiveAngle = string.Empty;

			DataErrorInfoBehavior.Add(() => InclusiveAngle);
			DataErrorInfoBehavior.Add(() => ProductionRadius);
		}

		#endregion

		#region Public Methods

		public string ProductionRadius
		{
			get
			{
				return productionRadius;
			}
			// The typed text is stored even when it fails to parse, so the user keeps seeing their
			// input next to the error. If parsing succeeds but no item is attached, nothing is
			// written and the previous error stays.
			set
			{
				if (productionRadius.Equals(value, StringComparison.Ordinal))
					return;

				productionRadius = value;

				string propertyName = PropertySupport.ExtractPropertyName(() => ProductionRadius);

				double resultValue;

				if (PhysicalValue.TryParse(productionRadius, PhysicalUnit.SystemLengthUnit, out resultValue))
				{
					if (HasItem)
					{
						Item.ProductionRadius = resultValue;

						// The item's indexer is looked up by the item property name
						// "ProductionRadius". Its result replaces the view property's error, so a
						// parsable but out-of-range value can still be flagged by the item.
						DataErrorInfoBehavior.SetError(propertyName, Item[PropertySupport.ExtractPropertyName(() => Item.ProductionRadius)]);
					}
				}
				else
				{
					// A parse failure leaves the item's stored radius untouched, so the text and
					// the item disagree until valid text is entered or the item raises a change.
					DataErrorInfoBehavior.SetError(propertyName, Localization.GetLocalizedMelradexMessage(60648, @"Bitte geben Sie einen korrekten Längenwert ein."));
				}

				OnPropertyChanged(propertyName);
			}
		}

		public string InclusiveAngle
		{
			get
			{
				return inclusiveAngle;
			}
			set
			{
				if (inclusiveAngle.Equals(value, StringComparison.Ordinal))
					return;

				inclusiveAngle = value;

				string propertyName = PropertySupport.ExtractPropertyName(() => InclusiveAngle);

				double resultValue;

				if (PhysicalValue.TryParse(inclusiveAngle, PhysicalUnit.SystemAngleUnit, out resultValue))
				{
					if (HasItem)
					{
						Item.InclusiveAngle = resultValue;

						DataErrorInfoBehavior.SetError(propertyName, Item[PropertySupport.ExtractPropertyName(() => Item.InclusiveAngle)]);
					}
				}
				else
				{
					DataErrorInfoBehavior.SetError(propertyName, Localization.GetLocalizedMelradexMessage(60649, @"Bitte geben Sie einen korrekten Winkelwert ein."));
				}

				OnPropertyChanged(propertyName);
			}
		}

		#endregion

		#region Public Overrides

		public override string ToString()
		{
			return base.ToString();
		}

		#endregion

		#region Control

		private string productionRadius;
		private string inclusiveAngle;

		#endregion

		#region Protected Methods

		protected override void OnSetPropertiesFromItem()
		{
			if (Item != null)
			{
				OnItemPropertyChanged(() => Item.InclusiveAngle);

				OnItemPropertyChanged(() => Item.ProductionRadius);
			}
		}

		/// <summary>
		/// Handles the angle first and returns. A radius change formats the system value, for
		/// example a stored length, into display text, copies the item's error for
		/// "ProductionRadius" and raises ProductionRadius. Unrelated names are ignored.
		/// </summary>
		protected override void OnItemPropertyChanged(string itemPropertyName)
		{
			string anglePropertyName = PropertySupport.ExtractPropertyName(() => Item.InclusiveAngle);
			if (itemPropertyName.Equals(anglePropertyName, StringComparison.Ordinal))
			{
				inclusiveAngle = PhysicalValue.ConvertFromSystemAngleToDisplayValue(Item.InclusiveAngle);

				DataErrorInfoBehavior.SetError(PropertySupport.ExtractPropertyName(() => InclusiveAngle), Item[anglePropertyName]);

				OnPropertyChanged(() => InclusiveAngle);

				return;
			}

			string productionRadiusPropertyName = PropertySupport.ExtractPropertyName(() => Item.ProductionRadius);
			if (itemPropertyName.Equals(productionRadiusPropertyName, StringComparison.Ordinal))
			{
				productionRadius = PhysicalValue.ConvertFromSystemLengthToDisplayValue(Item.ProductionRadius);

				DataErrorInfoBehavior.SetError(PropertySupport.ExtractPropertyName(() => ProductionRadius), Item[productionRadiusPropertyName]);

				OnPropertyChanged(() => ProductionRadius);
			}
		}

		#endregion
	}
}
