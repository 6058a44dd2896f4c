#region Using

using System;
using System.ComponentModel;
using System.Linq;
using Melradex.Software.Cad.SheetMetal.DataEditor.Infrastructure.Behaviors;
using Melradex.Software.Cad.SheetMetal.DataEditor.Infrastructure.Interfaces;
using Melradex.Software.Cad.SheetMetal.DataEditor.ModuleWorkspace.ViewModels.Interfaces;

#endregion

namespace Melradex.Software.Cad.SheetMetal.DataEditor.ModuleWorkspace.ViewModels.BaseClasses
{
	/// <summary>
	/// Edits one record and tracks whether it is new, modified or in error. Any error or item
	/// change keeps IsModified true until SetItem, Refresh, Clear or deletion reset it.
	/// </summary>
	public abstract class ItemContentViewModel<TEntity> : ItemViewModel<TEntity>, IItemContentViewModel
		where TEntity : class, ISheetMetalData
	{
		#region Fields

		private bool isNew;
		private bool isModified;
		private bool hasError;

		private EventHandler<DataErrorsChangedEventArgs> dataErrorChangedHandler;

		#endregion

		#region Constructor

		public ItemContentViewModel()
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
		///     Identifies the title for this content view model.
		/// </summary>
		public abstract string Title { get; }

		/// <summary>
		///     Identifies if the data bound UI elements will be able to be
		///     enabled.
		/// </summary>
		public virtual bool HasContent
		{
			get { return HasItem; }
		}

		/// <summary>
		///     Determines if the item is being edited, already exists within the back
		///     store, and whether it is readonly.
		/// </summary>
		public virtual bool IsReadOnlyContent
		{
			get { return false; }
		}

		/// <summary>
		///     Identifies if the item is new - has not yet been
		///     added into the backstore.
		/// </summary>
		public virtual bool IsNew
		{
			get { return isNew; }
			set { SetProperty(ref isNew, value, "IsNew"); }
		}

		/// <summary>
		///     It is generally false, unless if the item has been modified
		///     (IE. changes made, but not yet saved).
		/// </summary>
		public virtual bool IsModified
		{
			get { return isModified; }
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

		#region ItemViewModel Methods

		/// <summary>
		///     Sets the new item into this view model and all associated date
		///     bound UI, and marks it as a new item.
		/// </summary>
		/// <param name="item">The item to be set as a new one.</param>
		public virtual void SetNewItem(TEntity item)
		{
			// IsNew is set before the base loads the item so that anything running during loading
			// already sees the new state.
			IsNew = true;

			//
			//  Invoke the base's version.
			//
			base.SetItem(item);

			//
			//  Assume since its new that it would be modified over
			//  the default.
			//
			IsModified = true;


			//
			//  Plug in values that may not have been correctly
			//  set for this class.
			//
			HasError = !String.IsNullOrEmpty(Error);
		}

		/// <summary>
		///     Sets the new item into this view model and all associated data
		///     bound UI.
		/// </summary>
		/// <param name="item">The item to be set.</param>
		public override void SetItem(TEntity item)
		{
			// Cleared before loading so that a record shown after a new one is not treated as new.
			IsNew = false;

			//
			//  Invoke the base's version.
			//
			base.SetItem(item);


			//
			//  Plug in values that may not have been correctly
			//  set for this class.
			//
			IsModified = false;
			HasError = !String.IsNullOrEmpty(Error);
		}

		/// <summary>
		///     Refreshes the items values with the representing back store ones.
		/// </summary>
		public override void Refresh()
		{
			//
			//  Invoke the base's version.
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
			//  Invoke the base's version.
			//
			base.Clear();


			//
			//  Reset values.
			//
			IsNew = false;
			IsModified = false;
			HasError = !String.IsNullOrEmpty(Error);
		}

		protected override void OnEditEnabledChanged()
		{
			//
			//  Invoke base's version.
			//
			base.OnEditEnabledChanged();
		}

		/// <summary>
		///     Sets the properties easiest set from the item, all else
		///     can be done within this call. Of course any call to here
		///     must be of the base's first first.
		/// </summary>
		protected override void SetPropertiesFromItem()
		{
			base.SetPropertiesFromItem();


			//
			//  Determine if we have any errors to display.
			//
			HasError = !String.IsNullOrEmpty(Error);
		}

		#endregion

		#region Event Handlers

		/// <summary>
		///     Executes once the item property is changed.
		/// </summary>
		/// <param name="itemPropertyName">The item's property name.</param>
		protected override void OnItemPropertyChanged(string itemPropertyName)
		{
		}

		/// <summary>
		///     Executes once the item property is changed.
		/// </summary>
		/// <param name="sender">The sender object.</param>
		/// <param name="args">The event arguments.</param>
		protected override void OnItemPropertyChanged(object sender, PropertyChangedEventArgs args)
		{
			//
			//  Determine if the item has changed for this one.
			//  As soon as it becomes changed, this stays modified.
			//
			base.OnItemPropertyChanged(sender, args);

			// Uses |= so that a record whose repository changes are later undone still stays
			// marked as modified.
			IsModified |= Repository.HasChanges(Item);
		}

		/// <summary>
		///     Executes once the item is deleted.
		/// </summary>
		/// <param name="item">The item that has been deleted.</param>
		protected override void OnItemDeleted(TEntity item)
		{
			var isOwnItem = IsItem(item);
			base.OnItemDeleted(item);

			//
			//  Reset the modified and error states once the own item is deleted.
			//
			if (isOwnItem)
			{
				IsModified = false;
				HasError = !String.IsNullOrEmpty(Error);
			}
		}

		#endregion
	}
}
