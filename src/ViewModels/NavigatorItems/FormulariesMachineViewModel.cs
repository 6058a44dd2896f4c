/*
 * A navigator entry for formularies assigned to machines. Show and add are overridden to publish
 * ShowItemsEvent and AddItemEvent with formulary arguments carrying the Machine assignment,
 * instead of the entity type. Enablement comes from the inherited checks, so adding still requires
 * editing to be enabled.
 */
namespace Melradex.Software.Cad.SheetMetal.DataEditor.ModuleWorkspace.ViewModels.NavigatorItems
{
    using Infrastructure.Events;
    using Infrastructure.Interfaces;
    using Microsoft.Practices.Prism.PubSubEvents;
    using Microsoft.Practices.ServiceLocation;

    public class FormulariesMachineViewModel : NavigatorItemViewModel<IFormulary>
    {
        // --- Constructor(s) ---
        public FormulariesMachineViewModel()
        {
        }

        // --- Method(s) ---
        protected override void ShowAction()
        {
            // Checks again, so a direct call honors the inherited CanShowAction.
            if (CanShowAction())
            {
                IEventAggregator eventAggregator = ServiceLocator.Current.GetInstance<IEventAggregator>();
                // The event is the same one other lists use, but the arguments name the Machine
                // assignment, not the IFormulary type.
                eventAggregator.GetEvent<ShowItemsEvent>().Publish(new ShowFormulariesEventArgs(Infrastructure.Constants.FormularyAssignment.Machine));
            }
        }

        protected override void AddAction()
        {
            // Adding is published only while the inherited CanAddAction allows it.
            if (CanAddAction())
            {
                IEventAggregator eventAggregator = ServiceLocator.Current.GetInstance<IEventAggregator>();
                eventAggregator.GetEvent<AddItemEvent>().Publish(new AddFormularyEventArgs(Infrastructure.Constants.FormularyAssignment.Machine));
            }
        }
    }
}
