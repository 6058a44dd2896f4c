/*
 * A navigator entry for debug content. Its show command publishes a DebugShowContentEvent carrying
 * the DebugShowContent value given at construction, through the event aggregator resolved from the
 * service locator. The add command stays disabled, because CanAddAction returns false. Level
 * starts at 0 and raises a change notification when it changes.
 */
namespace Melradex.Software.Cad.SheetMetal.DataEditor.ModuleWorkspace.ViewModels.NavigatorItems
{
    using System;
    using Infrastructure.Events;
    using Microsoft.Practices.Prism.PubSubEvents;
    using Microsoft.Practices.ServiceLocation;

    public class DebugShowContentViewModel : BaseClasses.ViewModelBase, Interfaces.INavigatorItemViewModel
    {
        // --- Field(s) ---
        private readonly Microsoft.Practices.Prism.Commands.DelegateCommand showCommand;
        /// <summary>
        /// Both commands are built once in the constructor and bound to virtual methods, so
        /// subclasses can change what they do and when they are enabled.
        /// </summary>
        private readonly Microsoft.Practices.Prism.Commands.DelegateCommand addCommand;

        // --- Field(s) ---
        private int level;
        /// <summary>
        /// Passed unchanged into the event arguments on each show.
        /// </summary>
        private DebugShowContent showContent;

        // --- Constructor(s) ---
        public DebugShowContentViewModel(DebugShowContent showContent)
        {
            this.showContent = showContent;

            level = 0;

            showCommand = new Microsoft.Practices.Prism.Commands.DelegateCommand(ShowAction, CanShowAction);
            addCommand = new Microsoft.Practices.Prism.Commands.DelegateCommand(AddAction, CanAddAction);
        }

        // --- Property(es) ---
        public System.Windows.Input.ICommand ShowCommand
        {
            get { return showCommand; }
        }

        public System.Windows.Input.ICommand AddCommand
        {
            get { return addCommand; }
        }

        public int Level
        {
            get { return level; }
            // Prism's SetProperty raises the notification only when the new value differs from the
            // old one.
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
            // Checks again, so a direct call to ShowAction or an overridden CanShowAction is still
            // honored.
            if (CanShowAction())
            {
                // The aggregator is resolved on every call rather than stored, so the service
                // locator must be set up before the command runs.
                IEventAggregator eventAggregator = ServiceLocator.Current.GetInstance<IEventAggregator>();
                eventAggregator.GetEvent<DebugShowContentEvent>().Publish(new DebugShowContentEventArgs(showContent));
            }
        }

        protected virtual bool CanAddAction()
        {
            return false;
        }

        protected virtual void AddAction()
        {
            CanAddAction(); // This is only here for the compiler to not give a warning!
        }
    }
}
