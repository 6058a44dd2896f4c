namespace Melradex.Software.Cad.SheetMetal.DataEditor.ModuleWorkspace.ViewModels.Contents
{
    using System.ComponentModel;
    using System.Globalization;
    using System.Linq;
    using BaseClasses;
    using Infrastructure.Events;
    using Infrastructure.Interfaces;
    using Interfaces;
    using ItemsCollections;
    using Microsoft.Practices.Prism.Commands;
    using Microsoft.Practices.Prism.Mvvm;
    using Microsoft.Practices.Prism.PubSubEvents;
    using Microsoft.Practices.ServiceLocation;
    using Properties;
    using Shared.Cad.Common.Comparer;

    /// <summary>
    /// Class SheetContentViewModel
    /// </summary>
    public class SheetContentViewModel : ItemContentViewModel<ISheet>, INeedsFlushToRepository
    {
        private readonly PropertyChangedEventHandler attributesChangedHandler;

        private readonly ToolGroupBendingsCollectionViewModel toolGroupBendingsCollectionViewModel;
        private readonly MachineBendingsCollectionViewModel machineBendingsCollectionViewModel;
        private readonly SheetsCollectionViewModel sheetsCollectionViewModel;
        private readonly DelegateCommand showMaterialCommand;
        private readonly DelegateCommand addToolGroupBendingCommand;
        private readonly DelegateCommand addMachineBendingCommand;
        private readonly DelegateCommand generateSheetNameCommand;

        /// <summary>
        /// Initializes a new instance of the <see cref="SheetContentViewModel"/> class. 
        /// </summary>
        public SheetContentViewModel()
        {
            NameViewModel = new NamePropertyViewModel
            {
                AllowedStringCharacteristics = StringCharacteristics.ValidName,
                AutoCorrectionModes = StringAutoCorrectionModes.RemoveLeadingAndTrailingWhitespaces,
            };

            // Thickness is entered as a length string, so it gets the same trimming as the name.
            ThicknessViewModel = new LengthPropertyViewModel
            {
                AllowedStringCharacteristics = StringCharacteristics.ValidName,
                AutoCorrectionModes = StringAutoCorrectionModes.RemoveLeadingAndTrailingWhitespaces,
            };

            MaterialViewModel = new SelectionPropertyViewModel();

            Attributes = new AttributesCollectionViewModel();

            // Each child view model is registered so that its validation errors show up in this
            // view model's error info.
            DataErrorInfoBehavior.Add(NameViewModel, () => NameViewModel);
            DataErrorInfoBehavior.Add(ThicknessViewModel, () => ThicknessViewModel);
            DataErrorInfoBehavior.Add(MaterialViewModel, () => MaterialViewModel);
            DataErrorInfoBehavior.Add(Attributes, () => Attributes);

            // Each filter checks HasItem first, because IsItem and this.Item are meaningless
            // without a current sheet. With no item every entry is filtered out.
            toolGroupBendingsCollectionViewModel = new ToolGroupBendingsCollectionViewModel(
                () => Repository.GetToolGroupBendings())
            {
                ItemFilter = item => HasItem ? IsItem(item.Sheet) : false
            };

            machineBendingsCollectionViewModel = new MachineBendingsCollectionViewModel(
                () => Repository.GetMachineBendings())
            {
                ItemFilter = item => HasItem ? IsItem(item.Sheet) : false
            };

            sheetsCollectionViewModel = new SheetsCollectionViewModel(() => Repository.GetSheets())
            {
                ItemFilter =
                    item =>
                    HasItem ? !IsItem(item) && this.Item.Material != null && this.Item.Material == item.Material : false,
                ShowItemsOnly = true,
            };

            // The handler is kept in a field so that Clear can remove the same delegate instance.
            attributesChangedHandler = OnAttributesChanged;
            Attributes.PropertyChanged += attributesChangedHandler;

            showMaterialCommand = new DelegateCommand(ShowMaterialAction, CanShowMaterialAction);
            addToolGroupBendingCommand = new DelegateCommand(AddToolGroupBendingAction, CanAddToolGroupBendingAction);
            addMachineBendingCommand = new DelegateCommand(AddMachineBendingAction, CanAddMachineBendingAction);
            generateSheetNameCommand = new DelegateCommand(GenerateSheetNameAction, CanGenerateSheetNameAction);
        }

        /// <summary>
        /// Gets the title for this instance.
        /// </summary>
        /// <value>The title of an instance of <see cref="ItemContentViewModel{T}"/>.</value>
        public override string Title
        {
            get
            {
                return Localization.GetLocalizedMelradexMessage(60638, "Blech");
            }
        }
        
        /// <summary>
        /// Gets the NameViewModel.
        /// </summary>
        public virtual NamePropertyViewModel NameViewModel { get; private set; }

        /// <summary>
        /// Gets the ThicknessViewModel.
        /// </summary>
        public virtual LengthPropertyViewModel ThicknessViewModel { get; private set; }

        /// <summary>
        /// Gets the MaterialViewModel.
        /// </summary>
        public virtual SelectionPropertyViewModel MaterialViewModel { get; private set; }

        /// <summary>
        /// Gets the <see cref="AttributesCollectionViewModel"/> used by this instance of a <see cref="ItemContentViewModel{T}"/>.
        /// </summary>
        /// <value>Result: <see cref="AttributesCollectionViewModel"/>.</value>
        public AttributesCollectionViewModel Attributes { get; private set; }
        
        /// <summary>
        /// Gets the show-material-command.
        /// </summary>
        /// <value>Command as <see cref="System.Windows.Input.ICommand"/>.</value>
        public System.Windows.Input.ICommand ShowMaterialCommand
        {
            get
            {
                return showMaterialCommand;
            }
        }

        /// <summary>
        /// Gets the add-tool-group-bending-command.
        /// </summary>
        /// <value>Command as <see cref="System.Windows.Input.ICommand"/>.</value>
        public System.Windows.Input.ICommand AddToolGroupBendingCommand
        {
            get
            {
                return addToolGroupBendingCommand;
            }
        }

        /// <summary>
        /// Gets the add-machine-bending-command.
        /// </summary>
        /// <value>Command as <see cref="System.Windows.Input.ICommand"/>.</value>
        public System.Windows.Input.ICommand AddMachineBendingCommand
        {
            get
            {
                return addMachineBendingCommand;
            }
        }

        /// <summary>
        /// Gets the generate-sheet-name-command.
        /// </summary>
        /// <value>Command as <see cref="System.Windows.Input.ICommand"/>.</value>
        public System.Windows.Input.ICommand GenerateSheetNameCommand
        {
            get
            {
                return generateSheetNameCommand;
            }
        }

        /// <summary>
        /// Gets the <see cref="ToolGroupBendingsCollectionViewModel"/>, or <see langword="null"/> if 
        /// this instance has no item.
        /// </summary>
        public ToolGroupBendingsCollectionViewModel ToolGroupBendingsCollection
        {
            get
            {
                // These return null without an item, so bindings show no list. The backing
                // collections themselves stay alive for reuse.
                return HasItem ? toolGroupBendingsCollectionViewModel : null;
            }
        }

        /// <summary>
        /// Gets the <see cref="MachineBendingsCollectionViewModel"/>, or <see langword="null"/> if 
        /// this instance has no item.
        /// </summary>
        public MachineBendingsCollectionViewModel MachineBendingsCollection
        {
            get
            {
                return HasItem ? machineBendingsCollectionViewModel : null;
            }
        }

        /// <summary>
        /// Gets the <see cref="SheetsCollectionViewModel"/>, or <see langword="null"/> if 
        /// this instance has no item.
        /// </summary>
        public SheetsCollectionViewModel SheetsCollection
        {
            get
            {
                return HasItem ? sheetsCollectionViewModel : null;
            }
        }

        /// <summary>
        /// Clears the <see cref="ItemContentViewModel{T}"/> and its item.
        /// </summary>
        public override void Clear()
        {
            // The handler is detached before Attributes.Clear so that IsModified changes raised
            // while clearing do not mark this view model as modified. It is only reattached when a
            // new instance is made, so after Clear attribute changes no longer reach IsModified.
            Attributes.PropertyChanged -= attributesChangedHandler;
            Attributes.Clear();

            base.Clear();

            MaterialViewModel.Clear();
            ThicknessViewModel.Clear();
            NameViewModel.Clear();

            toolGroupBendingsCollectionViewModel.Clear();
            machineBendingsCollectionViewModel.Clear();
            sheetsCollectionViewModel.Clear();
        }

        /// <summary>
        /// Refreshes this <see cref="ItemContentViewModel{T}"/> and its item.
        /// </summary>
        public override void Refresh()
        {
            base.Refresh();

            Attributes.Refresh();

            MaterialViewModel.Refresh();
            ThicknessViewModel.Refresh();
            NameViewModel.Refresh();

            toolGroupBendingsCollectionViewModel.Refresh();
            machineBendingsCollectionViewModel.Refresh();
            sheetsCollectionViewModel.Refresh();
        }

        /// <summary>
        /// Sets the <paramref name="item"/> used by this instance of a <see cref="ItemContentViewModel{T}"/>.
        /// </summary>
        /// <param name="item">Item as <see cref="ISheet"/>.</param>
        public override void SetItem(ISheet item)
        {
            base.SetItem(item);

            // Attributes of an existing sheet are treated as stored, while SetNewItem and
            // SetNewItemCopy mark them as new. The flag is set after base.SetItem, so it follows
            // the item that was just set.
            Attributes.IsNew = false;
        }

        /// <summary>
        /// Creates and sets a new <see path="ISheet"/> instance created by this instance.
        /// </summary>
        public void SetNewItem()
        {
            // The new sheet starts with a placeholder name and a thickness of 1.0 in the
            // repository's units. It is added to the repository before it is shown, so the
            // related-item filters and name checks can find it.
            var newItem = Repository.CreateSheet(
                Localization.GetLocalizedMelradexMessage(60639, "Neues Blech"),
                1.0);

            newItem.AllowedUnitSystem = ApplicationSettings.UnitSystemType;

            Repository.Add(newItem);
            base.SetNewItem(newItem);

            Attributes.IsNew = true;
        }

        /// <summary>
        /// Creates and sets a new <see cref="IMaterial"/> instance created by this instance.
        /// </summary>
        /// <param name="material">Material as <see cref="IMaterial"/>.</param>
        public void SetNewItem(IMaterial material)
        {
            // The material is assigned after the sheet has been set, so the Material property
            // change reaches OnItemPropertyChanged. That updates the command states and the list
            // of sheets with the same material.
            SetNewItem();
            Item.Material = material;
        }

        /// <summary>
        /// Creates and sets a new <see path="ISheet"/> instance that is a copy of the 
        /// <paramref name="item"/> passed to this method.
        /// </summary>
        /// <param name="item">Item as <see cref="ISheet"/> to be copied.</param>
        public void SetNewItemCopy(ISheet item)
        {
            // The copy gets a new "copy of" name so it does not take the source's name, which the
            // name check would flag as a duplicate.
            var newItem = item.Copy();
            newItem.Name = Localization.GetLocalizedMelradexMessage(60635, "Kopie von {0}", item.Name);

            Repository.Add(newItem);
            base.SetNewItem(newItem);

            Attributes.IsNew = true;
        }

        /// <summary>
        /// Saves the changes to the repository.
        /// </summary>
        public void FlushToRepository()
        {
            // With no item there is nothing to save. Only the attributes are written here; name,
            // thickness and material are set directly on the item through the property view
            // models.
            if (HasItem == false)
            {
                return;
            }

            Attributes.FlushToRepository();
        }

        /// <summary>
        /// Sets the properties of this instance.
        /// </summary>
        /// <remarks>This method is called by the base class after a new item has been set.</remarks>
        protected override void OnSetPropertiesFromItem()
        {
            if (HasItem)
            {
                // The names of all other sheets are passed in so NameViewModel can report a
                // duplicate name. The current sheet is left out so that its own name never counts
                // as a clash, and sheets with a null name are skipped.
                NameViewModel.SetNames(
                    from sheet in Repository.GetSheets() where sheet.Name != null && !IsItem(sheet) 
                    select sheet.Name);

                NameViewModel.SetProperty(
                    Item,
                    PropertySupport.ExtractPropertyName(() => Item.Name));

                ThicknessViewModel.SetProperty(
                    Item,
                    PropertySupport.ExtractPropertyName(() => Item.Thickness));

                MaterialViewModel.SetProperty(
                    Item,
                    PropertySupport.ExtractPropertyName(() => Item.Material));

                // Materials are listed by name, sorted alphanumerically, so that for example "S2"
                // comes before "S10".
                MaterialViewModel.SetValuesSource(
                    Repository.GetMaterials(),
                    material => material.Name,
                    (material1, material2) => AlphaNumericComparer.Comparer(material1.Name, material2.Name));

                // The collections are refreshed here because their filters depend on the item that
                // has just been set.
                toolGroupBendingsCollectionViewModel.Refresh();
                machineBendingsCollectionViewModel.Refresh();
                sheetsCollectionViewModel.Refresh();

                // Parent is only reassigned when it actually changes, which avoids reloading the
                // attributes for the same sheet.
                if (Attributes.Parent != Item)
                { 
                    Attributes.Parent = Item;
                }
            }
        }

        /// <summary>
        /// This method will be invoked if a property of the Item has
        /// been changed.
        /// </summary>
        /// <param name="itemPropertyName">
        /// Name of the item's property that has been changed.
        /// </param>
        protected override void OnItemPropertyChanged(string itemPropertyName)
        {
            var propertyName = PropertySupport.ExtractPropertyName(() => Item.Material);
            // Ordinal comparison is used because property names are identifiers, not text for
            // display. The method returns after a material change because the thickness check
            // below cannot match too.
            if (itemPropertyName.Equals(propertyName, System.StringComparison.Ordinal))
            {
                showMaterialCommand.RaiseCanExecuteChanged();
                generateSheetNameCommand.RaiseCanExecuteChanged();

                // The related-sheets list filters on the material, so it is refiltered right away.
                sheetsCollectionViewModel.UpdateFilteredItems();

                return;
            }

            propertyName = PropertySupport.ExtractPropertyName(() => Item.Thickness);
            if (itemPropertyName.Equals(propertyName, System.StringComparison.Ordinal))
            {
                generateSheetNameCommand.RaiseCanExecuteChanged();
            }
        }

        /// <summary>
        /// This method will be invoked if the <see cref="IModelCheckOut.IsEditEnabled"/> property 
        /// has been changed.
        /// </summary>
        protected override void OnEditEnabledChanged()
        {
            base.OnEditEnabledChanged();

            addMachineBendingCommand.RaiseCanExecuteChanged();
            addToolGroupBendingCommand.RaiseCanExecuteChanged();
            generateSheetNameCommand.RaiseCanExecuteChanged();
        }

        private void OnAttributesChanged(object sender, PropertyChangedEventArgs e)
        {
            var propertyName = PropertySupport.ExtractPropertyName(() => Attributes.IsModified);
            if (e.PropertyName.Equals(propertyName, System.StringComparison.Ordinal))
            {
                // The OR only ever sets IsModified to true. Attributes turning unmodified again
                // never resets the sheet's own modified state.
                IsModified |= Attributes.IsModified;
            }
        }

        private bool CanShowMaterialAction()
        {
            if (HasItem && Item.Material != null)
            {
                return true;
            }

            return false;
        }

        private void ShowMaterialAction()
        {
            // The condition is checked again on execute because the command can be invoked without
            // checking CanExecute first.
            if (CanShowMaterialAction())
            {
                EventAggregator.GetEvent<ShowItemEvent<IMaterial>>().Publish(Item.Material);
            }
        }

        private bool CanAddToolGroupBendingAction()
        {
            return HasItem && IsEditingEnabled;
        }

        private void AddToolGroupBendingAction()
        {
            if (CanAddToolGroupBendingAction())
            {
                // Adding a bending is requested through an event with the current sheet as its
                // owner, and the handler of AddItemEvent creates the bending. Because the sheet is
                // passed in, the new bending matches the Item.Sheet filter of the bending lists.
                ServiceLocator.Current.GetInstance<IEventAggregator>()
                    .GetEvent<AddItemEvent>()
                    .Publish(new AddToolGroupBendingEventArgs(Item));
            }
        }

        private bool CanAddMachineBendingAction()
        {
            return HasItem && IsEditingEnabled;
        }

        private void AddMachineBendingAction()
        {
            if (CanAddMachineBendingAction())
            {
                ServiceLocator.Current.GetInstance<IEventAggregator>()
                    .GetEvent<AddItemEvent>()
                    .Publish(new AddMachineBendingEventArgs(Item));
            }
        }

        private bool CanGenerateSheetNameAction()
        {
            // A name is only offered when both parts exist. Without a material there is no prefix,
            // and a thickness of zero or below would give a name like "-0".
            return HasItem && IsEditingEnabled && Item.Material != null && Item.Thickness > 0.0;
        }

        private void GenerateSheetNameAction()
        {
            if (CanGenerateSheetNameAction())
            {
                // Thickness is multiplied by ten before formatting, so a sheet of material "S235"
                // with thickness 1.5 gets the name "S235-15", and 0.75 gives "S235-7.5". The
                // invariant culture keeps the decimal separator a dot whatever the user's locale
                // is.
                var thickness = Item.Thickness * 10.0;
                // Assigning through NameViewModel instead of Item.Name sends the generated name
                // through the same validation and duplicate-name check as a typed name.
                NameViewModel.Value = Item.Material.Name +
                    string.Format(CultureInfo.InvariantCulture, "-{0:G}", thickness);
            }
        }
    }
}
