/*
 * Edits a bending Z-shortening entry through two length texts, Offset and Shortening. Setters
 * parse the input in the system length unit and store the result on the item. The item's indexer
 * then supplies the validation error, or a localized length message appears when parsing fails.
 * Item changes flow back through OnItemPropertyChanged, which reformats the stored numbers as
 * display text without going through the setters.
 */
using System;
using System.Linq.Expressions;
using Microsoft.Practices.Prism.Mvvm;
using Melradex.Software.Cad.SheetMetal.DataEditor.Infrastructure.BaseClasses;
using Melradex.Software.Cad.SheetMetal.DataEditor.Infrastructure.Interfaces;
using Melradex.Software.Cad.SheetMetal.DataEditor.ModuleWorkspace.ViewModels.BaseClasses;

namespace Melradex.Software.Cad.SheetMetal.DataEditor.ModuleWorkspace.ViewModels.Items
{
	public class ZShorteningViewModel : EditableCollectionItemViewModel<IMachineBendingZShortening>
	{
		#region Construction and Destruction

		/// <summary>
		/// Both texts start empty so the Equals checks in the setters cannot hit a null field. Both
		/// are registered for per-property error reporting.
		/// </summary>
		public ZShorteningViewModel()
		{
			offset = string.Empty;
			shortening = string.Empty;

			DataErrorInfoBehavior.Add(() => Offset);
			DataErrorInfoBehavior.Add(() => Shortening);
		}

		#endregion

		#region Public Methods

		public string Offset
		{
			get
			{
				return offset;
			}
			set
			{
				if (offset.Equals(value, StringComparison.Ordinal))
					return;

				offset = value;

				string propertyName = PropertySupport.ExtractPropertyName(() => Offset);

				double resultValue;

				if (PhysicalValue.TryParse(offset, PhysicalUnit.SystemLengthUnit, out resultValue))
				{
					if (HasItem)
					{
						Item.Offset = resultValue;

						DataErrorInfoBehavior.SetError(propertyName, Item[PropertySupport.ExtractPropertyName(() => Item.Offset)]);
					}
				}
				else
				{
					DataErrorInfoBehavior.SetError(propertyName, Localization.GetLocalizedMelradexMessage(60648, @"Bitte geben Sie einen korrekten Längenwert ein."));
				}
				
				OnPropertyChanged(propertyName);
			}
		}

		public string Shortening
		{
			get
			{
				return shortening;
			}
			// The view property Shortening writes to Item.ZShortening, not to any property named
			// Shortening. Its error is therefore read from the item under "ZShortening".
			// Unparsable text is kept and flagged, and the item keeps its old value.
			set
			{
				if (shortening.Equals(value, StringComparison.Ordinal))
					return;

				shortening = value;

				string propertyName = PropertySupport.ExtractPropertyName(() => Shortening);

				double resultValue;

				if (PhysicalValue.TryParse(shortening, PhysicalUnit.SystemLengthUnit, out resultValue))
				{
					if (HasItem)
					{
						Item.ZShortening = resultValue;

						DataErrorInfoBehavior.SetError(propertyName, Item[PropertySupport.ExtractPropertyName(() => Item.ZShortening)]);
					}
					
				}
				else
				{
					DataErrorInfoBehavior.SetError(propertyName, Localization.GetLocalizedMelradexMessage(60648, @"Bitte geben Sie einen korrekten Längenwert ein."));
				}

				OnPropertyChanged(propertyName);
			}
		}

		#endregion
		
		#region Control

		private string offset;
		private string shortening;

		#endregion

		#region Protected Methods

		protected override void OnSetPropertiesFromItem()
		{
			if (Item != null)
			{
				OnItemPropertyChanged(() => Item.Offset);

				OnItemPropertyChanged(() => Item.ZShortening);
			}
		}

		/// <summary>
		/// The view names do not match the item names: "Offset" maps to Offset, and "ZShortening"
		/// maps to Shortening. Each branch sets the field, copies the item's error and raises the
		/// view property. The offset branch returns early, and any other name does nothing.
		/// </summary>
		protected override void OnItemPropertyChanged(string itemPropertyName)
		{
			string offsetPropertyName = PropertySupport.ExtractPropertyName(() => Item.Offset);
			if (itemPropertyName.Equals(offsetPropertyName, StringComparison.Ordinal))
			{
				offset = PhysicalValue.ConvertFromSystemLengthToDisplayValue(Item.Offset);

				DataErrorInfoBehavior.SetError(PropertySupport.ExtractPropertyName(() => Offset), Item[offsetPropertyName]);

				OnPropertyChanged(() => Offset);

				return;
			}

			string shorteningPropertyName = PropertySupport.ExtractPropertyName(() => Item.ZShortening);
			if (itemPropertyName.Equals(shorteningPropertyName, StringComparison.Ordinal))
			{
				shortening = PhysicalValue.ConvertFromSystemLengthToDisplayValue(Item.ZShortening);

				DataErrorInfoBehavior.SetError(PropertySupport.ExtractPropertyName(() => Shortening), Item[shorteningPropertyName]);

				OnPropertyChanged(() => Shortening);
			}
		}

		#endregion
	}
}
