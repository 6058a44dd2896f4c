/*
 * A generic navigator entry for one entity type. The show command publishes ShowItemsEvent, and
 * the add command publishes AddItemEvent, both carrying typeof(TEntity) and sent through the event
 * aggregator from the service locator. The commands are built on first read. Adding is allowed
 * only while IsEditingEnabled holds, and when the edit state changes, any command already built is
 * told to query its enablement again. Subclasses override the actions to send different arguments.
 */
namespace Melradex.Software.Cad.SheetMetal.DataEditor.ModuleWorkspace.ViewModels.NavigatorItems
{
    using Infrastructure.Events;
    using Infrastructure.Interfaces;
    using Microsoft.Practices.Prism.Commands;
    using Microsoft.Practices.Prism.PubSubEvents;
    using Microsoft.Practices.ServiceLocation;
    using System;

    public class NavigatorItemViewModel<TEntity> : BaseClasses.ViewModelBase, Interfaces.INavigatorItemViewModel
        where TEntity : class, ISheetMetalData
    {
        // --- Field(s) ---
        private DelegateCommand _ShowCommand;
        /// <summary>
        /// Both command fields stay null until their property is first read.
        /// </summary>
        private DelegateCommand _AddCommand;

        // --- Field(s) ---
        private int level;

        // --- Constructor(s) ---
        public NavigatorItemViewModel()
        {
            level = 0;
        }

        public System.Windows.Input.ICommand ShowCommand
        {
            get
            {
                // Built on first read and reused afterwards, so every binding gets the same
                // command instance.
                if (_ShowCommand == null)
                    _ShowCommand = new DelegateCommand(ShowAction, CanShowAction);

                return _ShowCommand;
            }
        }

        public System.Windows.Input.ICommand AddCommand
        {
            get
            {
                if (_AddCommand == null)
                    _AddCommand = new DelegateCommand(AddAction, CanAddAction);

                return _AddCommand;
            }
        }

        public int Level
        {
            get { return level; }
            set { SetProperty(ref level, value, () => Level); }
        }

        public Type ViewModelType
        {
            get { return this.GetType(); }
        }

        // --- Method(s) ---
        protected virtual bool CanShowAction()
        {
            return true;
        }

        protected virtual void ShowAction()
        {
            // Checks again, so a direct call or an overridden CanShowAction is still honored.
            if (CanShowAction())
            {
                IEventAggregator eventAggregator = ServiceLocator.Current.GetInstance<IEventAggregator>();
                // The payload is the interface type; for NavigatorItemViewModel<IFormulary> it is
                // typeof(IFormulary), which tells receivers which list to show.
                eventAggregator.GetEvent<ShowItemsEvent>().Publish(new ShowItemsEventArgs(typeof(TEntity)));
            }
        }

        protected virtual bool CanAddAction()
        {
            // Tied to the base edit flag, so the add command is enabled only while editing is on.
            return IsEditingEnabled;
        }

        protected virtual void AddAction()
        {
            if (CanAddAction())
            {
                IEventAggregator eventAggregator = ServiceLocator.Current.GetInstance<IEventAggregator>();
                eventAggregator.GetEvent<AddItemEvent>().Publish(new AddItemEventArgs(typeof(TEntity)));
            }
        }

        protected override void OnEditEnabledChanged()
        {
            // Base handling runs first, so IsEditingEnabled already holds the new state when the
            // commands query it.
            base.OnEditEnabledChanged();

            // Only commands already built are told to requery. A command built later reads the
            // current flag whenever it is asked.
            if (_ShowCommand != null)
                _ShowCommand.RaiseCanExecuteChanged();

            if (_AddCommand != null)
                _AddCommand.RaiseCanExecuteChanged();
        }
    }
}
