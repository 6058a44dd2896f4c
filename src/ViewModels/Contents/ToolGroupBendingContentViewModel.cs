using System;
using System.Collections.Generic;
using System.Linq;
using System.Linq.Expressions;
using System.ComponentModel;
using System.Windows.Input;
using Melradex.Software.Cad.SheetMetal.DataEditor.Infrastructure.Events;
using Melradex.Software.Cad.SheetMetal.DataEditor.Infrastructure.Interfaces;
using Melradex.Software.Cad.SheetMetal.DataEditor.ModuleWorkspace.ViewModels.BaseClasses;
using Melradex.Software.Cad.SheetMetal.DataEditor.ModuleWorkspace.ViewModels.Properties;
using Microsoft.Practices.Prism.Commands;
using Microsoft.Practices.Prism.Mvvm;
using Melradex.Software.Shared.Cad.Common.Comparer;

namespace Melradex.Software.Cad.SheetMetal.DataEditor.ModuleWorkspace.ViewModels.Contents
{
	/// <summary>
	/// Edits one set of bending measurements bound to a sheet, an upper (piston) and a lower (die)
	/// tool group, and marks an error when another set uses the same three references.
	/// </summary>
	public class ToolGroupBendingContentViewModel :
		ItemContentViewModel<IToolGroupBending>
	{
		#region Fields (5)

		private readonly PropertyChangedEventHandler measurementsChangedHandler;
		private readonly PropertyChangedEventHandler selectionPropertyChangedHandler;

		private DelegateCommand showSheetCommand;
		private DelegateCommand showToolDieGroupCommand;
		private DelegateCommand showToolPistonGroupCommand;

		#endregion Fields

		#region Constructors (1)

		public ToolGroupBendingContentViewModel()
		{
			this.SheetViewModel = new SheetSelectionPropertyViewModel();
			this.ToolDieGroupViewModel = new SelectionPropertyViewModel();
			this.ToolPistonGroupViewModel = new SelectionPropertyViewModel();
			this.Measurements = new MeasurementsCollectionViewModel();

			// Each child view model is registered with the error behavior so that its validation
			// errors count as errors of this content; HasError carries the duplicate message from
			// CheckData.
			this.DataErrorInfoBehavior.Add(this.SheetViewModel, () => this.SheetViewModel);
			this.DataErrorInfoBehavior.Add(this.ToolDieGroupViewModel, () => this.ToolDieGroupViewModel);
			this.DataErrorInfoBehavior.Add(this.ToolPistonGroupViewModel, () => this.ToolPistonGroupViewModel);
			this.DataErrorInfoBehavior.Add(this.Measurements, () => this.Measurements);
			this.DataErrorInfoBehavior.Add(() => this.HasError);

			// The delegates are kept in fields so that Clear can unsubscribe the same instances
			// that were subscribed here.
			this.measurementsChangedHandler = this.MeasurementsChanged;
			this.Measurements.PropertyChanged += this.measurementsChangedHandler;
			this.selectionPropertyChangedHandler = this.OnCheckSelectionPropertyViewModels;
			this.SheetViewModel.PropertyChanged += this.selectionPropertyChangedHandler;
			this.ToolPistonGroupViewModel.PropertyChanged += this.selectionPropertyChangedHandler;
			this.ToolDieGroupViewModel.PropertyChanged += this.selectionPropertyChangedHandler;

			this.showToolDieGroupCommand = new DelegateCommand(this.ShowToolDieGroupAction, this.CanShowToolDieGroupAction);
			this.showToolPistonGroupCommand = new DelegateCommand(this.ShowToolPistonGroupAction, this.CanShowToolPistonGroupAction);
			this.showSheetCommand = new DelegateCommand(this.ShowSheetAction, this.CanShowSheetAction);
		}

		#endregion Constructors

		#region Properties (8)

		public override string Title
		{
			get { return Localization.GetLocalizedMelradexMessage(60613, "Werkzeugbezogene Messwerte", new object[0]); }
		}

		/// <summary>
		/// Gets the sheet view model.
		/// </summary>
		public SheetSelectionPropertyViewModel SheetViewModel
		{
			get;
			private set;
		}

		/// <summary>
		/// Gets the tool die group view model.
		/// </summary>
		public SelectionPropertyViewModel ToolDieGroupViewModel
		{
			get;
			private set;
		}

		/// <summary>
		/// Gets the tool piston group view model.
		/// </summary>
		public SelectionPropertyViewModel ToolPistonGroupViewModel
		{
			get;
			private set;
		}

		/// <summary>
		/// Gets the measurements view model.
		/// </summary>
		public MeasurementsCollectionViewModel Measurements
		{
			get;
			private set;
		}

		public ICommand ShowToolDieGroupCommand
		{
			get { return this.showToolDieGroupCommand; }
		}

		public ICommand ShowToolPistonGroupCommand
		{
			get { return this.showToolPistonGroupCommand; }
		}

		public ICommand ShowSheetCommand
		{
			get { return this.showSheetCommand; }
		}

		#endregion Properties

		#region Methods (18)

		// Public Methods (6)

		/// <summary>
		/// Clears this instance.
		/// </summary>
		public override void Clear()
		{
			base.Clear();

			// Handlers are detached before the child view models are cleared, so clearing them
			// does not run CheckData or touch IsModified on an instance without an item; they are
			// not reattached here.
			this.SheetViewModel.PropertyChanged -= this.selectionPropertyChangedHandler;
			this.ToolPistonGroupViewModel.PropertyChanged -= this.selectionPropertyChangedHandler;
			this.ToolDieGroupViewModel.PropertyChanged -= this.selectionPropertyChangedHandler;
			this.Measurements.PropertyChanged -= this.measurementsChangedHandler;

			this.Measurements.Clear();
			this.SheetViewModel.Clear();
			this.ToolDieGroupViewModel.Clear();
			this.ToolPistonGroupViewModel.Clear();
		}

		/// <summary>
		/// Refreshes this instance.
		/// </summary>
		public override void Refresh()
		{
			base.Refresh();

			this.Measurements.Refresh();
			this.SheetViewModel.Refresh();
			this.ToolDieGroupViewModel.Refresh();
			this.ToolPistonGroupViewModel.Refresh();
		}

		/// <summary>
		/// Sets the new item.
		/// </summary>
		public void SetNewItem()
		{
			// The new set starts with no sheet or tool groups, so each selection starts empty and
			// the Show commands cannot execute until one is chosen.
			var item = this.Repository.CreateToolGroupBending(null, null, null);
			this.Repository.Add(item);
			base.SetNewItem(item);
		}

		/// <summary>
		/// Sets the new item.
		/// </summary>
		/// <param name="sheet">The sheet.</param>
		/// <param name="toolPistonGroup">The tool piston group.</param>
		/// <param name="toolDieGroup">The tool die group.</param>
		public void SetNewItem(ISheet sheet, IToolPistonGroup toolPistonGroup, IToolDieGroup toolDieGroup)
		{
			// The references are assigned after the item is set, so the changes pass through
			// OnItemPropertyChanged and refresh the Show commands.
			this.SetNewItem();
			this.Item.Sheet = sheet;
			this.Item.ToolPistonGroup = toolPistonGroup;
			this.Item.ToolDieGroup = toolDieGroup;
		}

		/// <summary>
		/// Sets the new item copy.
		/// </summary>
		/// <param name="item">The item.</param>
		public void SetNewItemCopy(IToolGroupBending item)
		{
			// The copy's measurements are added to the repository one by one in AddToRepository,
			// unlike SetNewItem, which adds only the set itself.
			var copiedItem = item.Copy();
			this.AddToRepository(copiedItem);

			base.SetNewItem(copiedItem);
		}

		/// <summary>
		/// Sets the item.
		/// </summary>
		/// <param name="item">The item.</param>
		public override void SetItem(IToolGroupBending item)
		{
			base.SetItem(item);
		}

		// Protected Methods (2)

		/// <summary>
		/// Called when item is set.
		/// </summary>
		protected override void OnSetPropertiesFromItem()
		{
			if (this.HasItem)
			{
				this.Measurements.SetToolGroupBending(this.Item);
				this.SheetViewModel.SetProperty(this.Item, PropertySupport.ExtractPropertyName(() => this.Item.Sheet));
				this.SheetViewModel.SetSheetsSource(Repository.GetSheets());
				this.ToolPistonGroupViewModel.SetProperty(this.Item, PropertySupport.ExtractPropertyName(() => this.Item.ToolPistonGroup));
				// Choices are listed by name with alphanumeric ordering, so numbered names sort by
				// their numeric value rather than character by character.
				this.ToolPistonGroupViewModel.SetValuesSource(
					Repository.GetToolPistonGroups(),
					toolPistonGroup => toolPistonGroup.Name,
					(toolPistonGroup1, toolPistonGroup2) =>
					AlphaNumericComparer.Comparer(toolPistonGroup1.Name, toolPistonGroup2.Name));
				this.ToolDieGroupViewModel.SetProperty(this.Item, PropertySupport.ExtractPropertyName(() => this.Item.ToolDieGroup));
				this.ToolDieGroupViewModel.SetValuesSource(
					Repository.GetToolDieGroups(),
					toolDieGroup => toolDieGroup.Name,
					(toolDieGroup1, toolDieGroup2) =>
					AlphaNumericComparer.Comparer(toolDieGroup1.Name, toolDieGroup2.Name));

				// Runs after all selections are bound, so the duplicate check sees the current
				// item's sheet and groups.
				this.CheckData();
			}
		}

		/// <summary>
		/// Called when item property has changed.
		/// </summary>
		/// <param name="itemPropertyName">Name of the item property.</param>
		protected override void OnItemPropertyChanged(string itemPropertyName)
		{
			// Each reference change re-evaluates only the command that depends on it; other
			// property names are ignored.
			if (itemPropertyName.Equals(PropertySupport.ExtractPropertyName(() => this.Item.Sheet), StringComparison.Ordinal))
			{
				this.showSheetCommand.RaiseCanExecuteChanged();
			}
			else if (itemPropertyName.Equals(PropertySupport.ExtractPropertyName(() => this.Item.ToolDieGroup), StringComparison.Ordinal))
			{
				this.showToolDieGroupCommand.RaiseCanExecuteChanged();
			}
			else if (itemPropertyName.Equals(PropertySupport.ExtractPropertyName(() => this.Item.ToolPistonGroup), StringComparison.Ordinal))
			{
				this.showToolPistonGroupCommand.RaiseCanExecuteChanged();
			}
		}

		// Private Methods (10)

		/// <summary>
		/// Measurements the changed.
		/// </summary>
		/// <param name="sender">The sender.</param>
		/// <param name="e">The e.</param>
		private void MeasurementsChanged(object sender, PropertyChangedEventArgs e)
		{
			var isModifiedPropertyName = PropertySupport.ExtractPropertyName(() => this.Measurements.IsModified);
			if (e.PropertyName.Equals(isModifiedPropertyName, StringComparison.Ordinal))
			{
				// The or-assignment only ever sets the flag: a measurements collection going back
				// to unmodified does not clear IsModified on this content.
				this.IsModified |= this.Measurements.IsModified;
			}
		}

		/// <summary>
		/// Determines whether this instances can show tool die group action.
		/// </summary>
		/// <returns>True if this instances can show tool die group action, False if not.</returns>
		private bool CanShowToolDieGroupAction()
		{
			if (this.HasItem && this.Item.ToolDieGroup != null)
			{
				return true;
			}

			return false;
		}

		/// <summary>
		/// Shows the tool die group action.
		/// </summary>
		private void ShowToolDieGroupAction()
		{
			// The condition is checked again because the action can run without CanExecute having
			// been consulted, and Publish would otherwise send a null group.
			if (this.CanShowToolDieGroupAction())
			{
				this.EventAggregator.GetEvent<ShowItemEvent<IToolDieGroup>>().Publish(this.Item.ToolDieGroup);
			}
		}

		/// <summary>
		/// Determines whether this instances can show tool piston group action.
		/// </summary>
		/// <returns>True if this instances can show tool piston group action, False if not.</returns>
		private bool CanShowToolPistonGroupAction()
		{
			if (this.HasItem && this.Item.ToolPistonGroup != null)
			{
				return true;
			}

			return false;
		}

		/// <summary>
		/// Shows the tool piston group action.
		/// </summary>
		private void ShowToolPistonGroupAction()
		{
			// The condition is checked again so that a null piston group is never published.
			if (this.CanShowToolPistonGroupAction())
			{
				this.EventAggregator.GetEvent<ShowItemEvent<IToolPistonGroup>>().Publish(this.Item.ToolPistonGroup);
			}
		}

		/// <summary>
		/// Determines whether [this instances can show sheet].
		/// </summary>
		/// <returns>True if this instances can show sheet, False if not</returns>
		private bool CanShowSheetAction()
		{
			if (this.HasItem && this.Item.Sheet != null)
			{
				return true;
			}

			return false;
		}

		/// <summary>
		/// Shows the sheet.
		/// </summary>
		private void ShowSheetAction()
		{
			// The condition is checked again so that a null sheet is never published.
			if (this.CanShowSheetAction())
			{
				this.EventAggregator.GetEvent<ShowItemEvent<ISheet>>().Publish(this.Item.Sheet);
			}
		}

		/// <summary>
		/// Called when check SelectionPropertyViewModels.
		/// </summary>
		/// <param name="sender">The sender.</param>
		/// <param name="e">The <see cref="System.ComponentModel.PropertyChangedEventArgs" /> instance containing the event data.</param>
		private void OnCheckSelectionPropertyViewModels(object sender, PropertyChangedEventArgs e)
		{
			// Only a change of the sheet's Value triggers the duplicate check; the piston and die
			// handlers share this method but their property names are not compared, so a change
			// there rechecks only if it raises the same property name.
			if (String.Equals(e.PropertyName, PropertySupport.ExtractPropertyName(() => this.SheetViewModel.Value), StringComparison.Ordinal))
			{
				this.CheckData();
			}
		}

		/// <summary>
		/// Adds to repository.
		/// </summary>
		/// <param name="toolGroupBending">The tool group bending.</param>
		private void AddToRepository(IToolGroupBending toolGroupBending)
		{
			this.Repository.Add(toolGroupBending);
			foreach (var item in toolGroupBending.ToolGroupBendingMeasurements)
			{
				this.Repository.Add(item);
			}
		}

		/// <summary>
		/// Checks the data.
		/// </summary>
		private void CheckData()
		{
			var errorString = string.Empty;

			var toolGroupBendings = this.Repository.GetToolGroupBendings();
			// Matching is by reference, so two distinct objects with the same name count as
			// different; null matches null, so several sets with no sheet or groups assigned are
			// flagged as duplicates of each other.
			var count = toolGroupBendings.Count(toolGroupBending =>
				ReferenceEquals(toolGroupBending.Sheet, this.Item.Sheet) &&
				ReferenceEquals(toolGroupBending.ToolPistonGroup, this.Item.ToolPistonGroup) &&
				ReferenceEquals(toolGroupBending.ToolDieGroup, this.Item.ToolDieGroup));
			// More than one means another set in the repository has the same sheet, upper and
			// lower tool group; the item itself is always one of the matches once it has been
			// added to the repository, so a count of one is not a duplicate.
			if (count > 1)
			{
				errorString = Localization.GetLocalizedMelradexMessage(60774, "Für dieses Blech, diese Ober- und Unterwerkzeuggruppe sind bereits werkzeugbezogene Messwerte vorhanden.", new object[0]);
				this.DataErrorInfoBehavior.SetError(() => this.HasError, errorString);
			}
			else
			{
				this.DataErrorInfoBehavior.SetError(() => this.HasError, string.Empty);
			}
		}

		#endregion Methods
	}
}
