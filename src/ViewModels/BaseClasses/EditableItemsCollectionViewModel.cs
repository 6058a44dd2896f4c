#region Using

using System;
using System.Collections.Generic;
using System.ComponentModel;
using Microsoft.Practices.Prism.Mvvm;
using Melradex.Software.Cad.SheetMetal.DataEditor.Infrastructure.Behaviors;
using Melradex.Software.Cad.SheetMetal.DataEditor.Infrastructure.Events;
using Melradex.Software.Cad.SheetMetal.DataEditor.Infrastructure.Interfaces;
using Melradex.Software.Cad.SheetMetal.DataEditor.ModuleWorkspace.ViewModels.Interfaces;

#endregion

namespace Melradex.Software.Cad.SheetMetal.DataEditor.ModuleWorkspace.ViewModels.BaseClasses
{
	/// <summary>
	/// Adds unsaved-change and validation tracking to the collection. IsModified stays true once
	/// any error or child modification occurs, until SetItems, Refresh or Clear reset it.
	/// </summary>
	public abstract class EditableItemsCollectionViewModel<TEntity>
		: ItemsCollectionViewModel<TEntity>, IEditableViewModel
		where TEntity : class, ISheetMetalData
	{
		#region Fields

		private bool isModified;
		private bool hasError;

		private EventHandler<DataErrorsChangedEventArgs> dataErrorChangedHandler;

		#endregion

		#region Constructor

		public EditableItemsCollectionViewModel()
		{
			//
			//  Initialize all variables.
			//
			DataErrorInfoBehavior = new DataErrorInfoBehavior();

			//
			//  Initialize all event handlers.
			//
			dataErrorChangedHandler = (sender, args) =>
				{
					// The order matters: Error is announced first, then HasError is copied from
					// the behavior, and any error also marks the collection as modified.
					OnPropertyChanged(() => Error);

					//
					//  Determine if there are any errors.
					//
					HasError = DataErrorInfoBehavior.HasError;

					//
					//  If there is an error, this has been modified.
					//
					IsModified = IsModified || hasError;
				};

			//
			//  Wire-up the new event handlers.
			//
			DataErrorInfoBehavior.ErrorChanged += dataErrorChangedHandler;
		}

		#endregion

		#region Properties

		/// <summary>
		///     It is generally false, unless if the item has been modified
		///     (IE. changes made, but not yet saved).
		/// </summary>
		public virtual bool IsModified
		{
			get { return isModified; }
			// SetProperty raises PropertyChanged only when the value really changes.
			protected set { SetProperty(ref isModified, value, "IsModified"); }
		}

		/// <summary>
		///     It is generally false, unless if the data bound UI elements
		///     on this content has a validation situation that they are not
		///     currently in.
		/// </summary>
		public virtual bool HasError
		{
			get { return hasError; }
			private set
			{
				// Once hasError is true, IsModified is set to true and stays so; clearing the
				// error later does not reset it.
				SetProperty(ref hasError, value, "HasError");

				//
				//  If it became true, then can't be sure we are still unchanged,
				//  so require saving anyway.
				//
				IsModified = IsModified || hasError;
			}
		}

		/// <summary>
		///     Returns the current error.
		/// </summary>
		public virtual String Error
		{
			get { return DataErrorInfoBehavior.Error; }
		}

		/// <summary>
		///     Gets the specified property's error.
		/// </summary>
		/// <param name="propertyName">The name of the property.</param>
		public virtual String this[String propertyName]
		{
			get { return DataErrorInfoBehavior[propertyName]; }
		}

		protected IDataErrorInfoBehavior DataErrorInfoBehavior { get; private set; }

		#endregion

		#region ItemsCollectionViewModel Methods

		/// <summary>
		///     Sets the collection <see cref="ItemsCollectionViewModel{TEntity}.AllItems" />
		///     and <see cref="ItemsCollectionViewModel{TEntity}.Items" /> to the given
		///     enumerable.
		/// </summary>
		/// <param name="items">The enumerable to set as the collection items.</param>
		public override void SetItems(ICollection<TEntity> items)
		{
			//
			//  Invoke base's version.
			//
			base.SetItems(items);


			//
			//  Reset our changed status to false.
			//
			IsModified = false;
			// IsModified is reset before HasError is worked out, so a freshly loaded collection
			// that already holds errors is still marked modified. The error of the old children
			// is replaced by that of the loaded ones.
			SetItemsError(String.Empty);
			HasError = !String.IsNullOrEmpty(Error);
		}

		/// <summary>
		///     Removes the given item from the collection.
		/// </summary>
		/// <param name="item">The item to remove.</param>
		/// <returns>True if the item was removed, false if it was not.</returns>
		public override bool RemoveItem(TEntity item)
		{
			if (base.RemoveItem(item))
			{
				//
				//  Update our IsModified and HasError states; the removed child's error goes.
				//
				SetItemsError(String.Empty);
				HasError = !String.IsNullOrEmpty(Error);
				// A removal always counts as a change, including the removal of an empty entry.
				IsModified = true;

				return true;
			}

			return false;
		}

		/// <summary>
		///     Refreshes the item collection.
		/// </summary>
		public override void Refresh()
		{
			//
			//  Invoke base's version.
			//
			base.Refresh();


			//
			//  Plug in values that may not have been correctly
			//  set for this class.
			//
			IsModified = false;
			HasError = !String.IsNullOrEmpty(Error);
		}

		/// <summary>
		///     Called when this view model is about to be removed from view and
		///     will be need its resources cleared out since they will no longer
		///     be needed.
		///     View models are instantiated when their containing shells are
		///     first created, but they are not cleared (nor destroyed)
		///     until their parent shell is removed.
		/// </summary>
		public override void Clear()
		{
			//
			//  Invoke base's version.
			//
			base.Clear();

			//
			//  Plug in values that may not have been correctly
			//  set for this class.
			//
			IsModified = false;
			HasError = !String.IsNullOrEmpty(Error);
		}

		/// <summary>
		///     Adds the given item to the backstore.
		/// </summary>
		/// <param name="item">The item to add.</param>
		public override void AddItem(TEntity item)
		{
			//
			//  Invoke base's version.
			//
			base.AddItem(item);


			//
			//  Plug in values that may not have been correctly
			//  set for this class.
			//
			HasError = !String.IsNullOrEmpty(Error);
			// Set even when the base call skipped a duplicate, so re-adding an existing item still
			// marks the collection as modified.
			IsModified = true;
		}

		#endregion

		#region Event Handlers

		/// <summary>
		///     Executes once the item property is changed.
		/// </summary>
		/// <param name="sender">The sender object.</param>
		/// <param name="e">The event arguments.</param>
		protected override void OnItemPropertyChanged(object sender, PropertyChangedEventArgs e)
		{
			//
			//  Invoke base's version.
			//
			base.OnItemPropertyChanged(sender, e);


			var itemViewModel = sender as EditableCollectionItemViewModel<TEntity>;

			if (itemViewModel != null)
			{
				//
				//  If any child view model's IsModified has changed we need to
				//  hang onto it so that our IsModified can remain true even if
				//  any child goes from true to false.
				//
				if (String.Equals(e.PropertyName, PropertySupport.ExtractPropertyName(() => itemViewModel.IsModified), StringComparison.Ordinal))
					IsModified |= itemViewModel.IsModified;

				//
				//  Receive any errors for it, and put these collection items
				//  as items associated with it. This way when we as the containing
				//  collection are verifying errors, we will contain all the errors
				//  from our collection items and this is how that gets down to
				//  the form.
				//
				if (String.Equals(e.PropertyName, PropertySupport.ExtractPropertyName(() => itemViewModel.Error), StringComparison.Ordinal))
				{
					// All child errors are stored under the single Items key, so the latest child
					// error replaces any earlier one; an empty error keeps the error of another
					// child that is still invalid.
					SetItemsError(itemViewModel.Error);

					OnPropertyChanged(() => HasError);
				}
			}
		}

		#endregion

		#region Private Methods

		/// <summary>
		///     Sets the error of the Items key: the given error or, when it is empty, the error of
		///     the first child that is still invalid.
		/// </summary>
		/// <param name="error">The error of the child that changed, or an empty text.</param>
		private void SetItemsError(String error)
		{
			foreach (var viewModel in Items)
			{
				var editableViewModel = viewModel as EditableCollectionItemViewModel<TEntity>;
				if (String.IsNullOrEmpty(error) && editableViewModel != null)
					error = editableViewModel.Error;
			}
			DataErrorInfoBehavior.SetError(() => Items, error);
		}

		#endregion
	}
}
