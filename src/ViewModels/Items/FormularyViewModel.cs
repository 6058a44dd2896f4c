/*
 * A read-only view model that exposes one formulary item's assignment, its machine, tool and
 * material links, and four formula strings for display. Each formula getter rebuilds an
 * AlphaNumericString on every read and swaps '.' for the current culture's decimal separator. When
 * an item is attached, OnSetPropertiesFromItem replays every item property through
 * OnItemPropertyChanged. That handler maps each item property name onto the matching view property
 * and raises its change notification, so bindings read the new values.
 */
using System;
using System.Linq.Expressions;
using Microsoft.Practices.Prism.Mvvm;
using Melradex.Software.Cad.SheetMetal.DataEditor.Infrastructure.BaseClasses;
using Melradex.Software.Cad.SheetMetal.DataEditor.Infrastructure.Constants;
using Melradex.Software.Cad.SheetMetal.DataEditor.Infrastructure.Interfaces;
using Melradex.Software.Cad.SheetMetal.DataEditor.ModuleWorkspace.ViewModels.BaseClasses;

namespace Melradex.Software.Cad.SheetMetal.DataEditor.ModuleWorkspace.ViewModels.Items
{
	public class FormularyViewModel : CollectionItemViewModel<IFormulary>
	{
		#region Constructors and Destructors

		public FormularyViewModel()
		{
		}

		#endregion

		#region Public Properties

		/// <summary>
		/// Without an item, the assignment falls back to MachineDevelopmentOrOperatorFormular
		/// rather than a null or default enum value, so bindings always get a defined choice.
		/// </summary>
		public FormularyAssignment Assignment
		{
			get
			{
				return HasItem ? Item.Assignment : FormularyAssignment.MachineDevelopmentOrOperatorFormular;
			}
		}

		public IMachine Machine
		{
			get
			{
				return HasItem ? Item.Machine : null;
			}
		}

		public IToolPistonGroup ToolPistonGroup
		{
			get
			{
				return HasItem ? Item.ToolPistonGroup : null;
			}
		}

		public IToolDieGroup ToolDieGroup
		{
			get
			{
				return HasItem ? Item.ToolDieGroup : null;
			}
		}

		public IMaterial Material
		{
			get
			{
				return HasItem ? Item.Material : null;
			}
		}

		/// <summary>
		/// Shortening is shown under the name ShorteningFormula, so a change to Item.Shortening has
		/// to be mapped by hand in OnItemPropertyChanged. With no item, the value comes from the
		/// matching private field, which starts as an empty string.
		/// </summary>
		public AlphaNumericString ShorteningFormula
		{
			get
			{
				return HasItem ? new AlphaNumericString(ConvertToDisplayFormulary(Item.Shortening)) : new AlphaNumericString(shorteningFormula);
			}
		}

		public AlphaNumericString ZShorteningFormula
		{
			get
			{
				return HasItem ? new AlphaNumericString(ConvertToDisplayFormulary(Item.ZShortening)) : new AlphaNumericString(zshorteningFormula);
			}
		}

		public AlphaNumericString KFactorFormula
		{
			get
			{
				return HasItem ? new AlphaNumericString(ConvertToDisplayFormulary(Item.KFactor)) : new AlphaNumericString(kfactorFormula);
			}
		}

		public AlphaNumericString ProductionRadiusFormula
		{
			get
			{
				return HasItem ? new AlphaNumericString(ConvertToDisplayFormulary(Item.ProductionRadius)) : new AlphaNumericString(productionRadiusFormula);
			}
		}

		#endregion
		
		#region Private Values

		/// <summary>
		/// Fallback texts for the four formula properties while no item is attached; they are
		/// initialised empty so the AlphaNumericString constructors never get a null.
		/// </summary>
		private string shorteningFormula = string.Empty;
		private string zshorteningFormula = string.Empty;
		private string kfactorFormula = string.Empty;
		private string productionRadiusFormula = string.Empty;

		#endregion

		#region Private Methods

		/// <summary>
		/// Replaces every '.' in the stored formula with the current culture's decimal separator.
		/// For example, "t*0.5" becomes "t*0,5" under a culture that uses a comma and stays
		/// unchanged under one that uses a point. Only the returned display text changes, not the
		/// item's formula.
		/// </summary>
		private static string ConvertToDisplayFormulary(string formulary)
		{
			string displayFormulary = formulary;

			string decimalSeparator = System.Globalization.CultureInfo.CurrentCulture.NumberFormat.NumberDecimalSeparator;

			displayFormulary = displayFormulary.Replace(@".", decimalSeparator);

			return displayFormulary;
		}

		#endregion

		#region Protected Methods
				
		/// <summary>
		/// Raises a change for all nine item properties one after another, so every dependent view
		/// property is refreshed after an item is set, not only the ones that later change.
		/// </summary>
		protected override void OnSetPropertiesFromItem()
		{
			if (HasItem)
			{
				OnItemPropertyChanged(() => Item.Shortening);
				OnItemPropertyChanged(() => Item.ZShortening);
				OnItemPropertyChanged(() => Item.KFactor);
				OnItemPropertyChanged(() => Item.ProductionRadius);
				OnItemPropertyChanged(() => Item.Material);
				OnItemPropertyChanged(() => Item.Machine);
				OnItemPropertyChanged(() => Item.ToolDieGroup);
				OnItemPropertyChanged(() => Item.ToolPistonGroup);
				OnItemPropertyChanged(() => Item.Assignment);
			}
		}

		/// <summary>
		/// Each name is tested on its own without returning early, and comparison is ordinal.
		/// Prism's ExtractPropertyName turns () =&gt; Item.KFactor into "KFactor", so an incoming
		/// "KFactor" raises KFactorFormula. A name that matches none of the nine raises nothing.
		/// </summary>
		protected override void OnItemPropertyChanged(string itemPropertyName)
		{
			string shorteningPropertyName = PropertySupport.ExtractPropertyName(() => Item.Shortening);
			if (itemPropertyName.Equals(shorteningPropertyName, StringComparison.Ordinal))
			{
				OnPropertyChanged(() => ShorteningFormula);
			}

			string zShorteningPropertyName = PropertySupport.ExtractPropertyName(() => Item.ZShortening);
			if (itemPropertyName.Equals(zShorteningPropertyName, StringComparison.Ordinal))
			{
				OnPropertyChanged(() => ZShorteningFormula);
			}

			string kFactorPropertyName = PropertySupport.ExtractPropertyName(() => Item.KFactor);
			if (itemPropertyName.Equals(kFactorPropertyName, StringComparison.Ordinal))
			{
				OnPropertyChanged(() => KFactorFormula);
			}

			string productionRadiusPropertyName = PropertySupport.ExtractPropertyName(() => Item.ProductionRadius);
			if (itemPropertyName.Equals(productionRadiusPropertyName, StringComparison.Ordinal))
			{
				OnPropertyChanged(() => ProductionRadiusFormula);
			}

			string machinePropertyName = PropertySupport.ExtractPropertyName(() => Item.Machine);
			if (itemPropertyName.Equals(machinePropertyName, StringComparison.Ordinal))
			{
				OnPropertyChanged(() => Machine);
			}

			string toolPistonGroupPropertyName = PropertySupport.ExtractPropertyName(() => Item.ToolPistonGroup);
			if (itemPropertyName.Equals(toolPistonGroupPropertyName, StringComparison.Ordinal))
			{
				OnPropertyChanged(() => ToolPistonGroup);
			}

			string toolDieGroupPropertyName = PropertySupport.ExtractPropertyName(() => Item.ToolDieGroup);
			if (itemPropertyName.Equals(toolDieGroupPropertyName, StringComparison.Ordinal))
			{
				OnPropertyChanged(() => ToolDieGroup);
			}

			string materialPropertyName = PropertySupport.ExtractPropertyName(() => Item.Material);
			if (itemPropertyName.Equals(materialPropertyName, StringComparison.Ordinal))
			{
				OnPropertyChanged(() => Material);
			}

			string assignmentPropertyName = PropertySupport.ExtractPropertyName(() => Item.Assignment);
			if (itemPropertyName.Equals(assignmentPropertyName, StringComparison.Ordinal))
			{
				OnPropertyChanged(() => Assignment);
			}
		}

		#endregion
	}
}
