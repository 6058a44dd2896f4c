/*
 * Shared root of the workspace view models, adding Prism BindableBase property change notification
 * plus access to common services. The localization, repository, event aggregator, logger and
 * settings are held in static fields. Each is resolved from the service locator on first use and
 * then shared by every instance, and in design mode the objects from DesignMode are used instead.
 * Each instance subscribes to the edit enabled and units changed events in its constructor and
 * forwards them to virtual hooks that derived classes override. Clear removes both subscriptions.
 */
namespace Melradex.Software.Cad.SheetMetal.DataEditor.ModuleWorkspace.ViewModels.BaseClasses
{
  using System.Linq.Expressions;

  using Microsoft.Practices.Prism.Logging;
  using Microsoft.Practices.Prism.Mvvm;
  using Microsoft.Practices.Prism.PubSubEvents;
  using Microsoft.Practices.ServiceLocation;

  using Infrastructure.Events;
  using Infrastructure.Interfaces;
  using Infrastructure.MockUps;

  public abstract class ViewModelBase : BindableBase
  {
    /// <summary>
    /// These fields are static, so the first instance to read a service decides the shared object
    /// for all later instances, including whether it came from design mode.
    /// </summary>
    private static ILocalization localization = null;
    private static IRepository repository = null;
    private static IEventAggregator eventAggregator = null;
    private static ILoggerFacade logger = null;
    private static IApplicationSettings applicationSettings = null;

    private EditEnabledChangedEvent editEnabledEvent = null;
    private UnitsChangedEvent unitsChangedEvent = null;
    private SubscriptionToken editEnabledEventSubscriptionToken = null;
    private SubscriptionToken unitsChangedEventSubscriptionToken = null;

    public ViewModelBase()
    {
      if (!DesignMode.IsInDesignMode)
      {
        var eventAggregator = ServiceLocator.Current.GetInstance<IEventAggregator>();

        editEnabledEvent = eventAggregator.GetEvent<EditEnabledChangedEvent>();
        editEnabledEventSubscriptionToken = editEnabledEvent.Subscribe(OnEditEnabledChanged);

        unitsChangedEvent = eventAggregator.GetEvent<UnitsChangedEvent>();
        unitsChangedEventSubscriptionToken = unitsChangedEvent.Subscribe(OnUnitsChanged);
      }
    }

    public bool IsEditingEnabled
    {
      get
      {
        if (!DesignMode.IsInDesignMode)
        {
          // This value is not cached: the state is read from the service on every access, so
          // bindings get the current value after the change notice raised in OnEditEnabledChanged.
          return ServiceLocator.Current.GetInstance<IEnabledEditState>().IsEditingEnabled;
        }

        return false;
      }
    }


    protected ILocalization Localization
    {
      get
      {
        if (localization == null)
        {
          if (!DesignMode.IsInDesignMode)
          {
            localization = ServiceLocator.Current.GetInstance<ILocalization>();
          }
          else
          {
            localization = DesignMode.Localization;
          }
        }

        return localization;
      }
    }

    protected IRepository Repository
    {
      get
      {
        if (repository == null)
        {
          if (!DesignMode.IsInDesignMode)
          {
            // The repository is resolved by the registration name LocalContext, so a registration
            // under that name must exist before the first access.
            repository = ServiceLocator.Current.GetInstance<IRepository>("LocalContext");
          }
          else
          {
            repository = DesignMode.Repository;
          }
        }

        return repository;
      }
    }

    protected IEventAggregator EventAggregator
    {
      get
      {
        if (eventAggregator == null)
        {
          if (!DesignMode.IsInDesignMode)
          {
            eventAggregator = ServiceLocator.Current.GetInstance<IEventAggregator>();
          }
          else
          {
            eventAggregator = DesignMode.EventAggregator;
          }
        }

        return eventAggregator;
      }
    }

    protected ILoggerFacade Logger
    {
      get
      {
        if (logger == null)
        {
          if (!DesignMode.IsInDesignMode)
          {
            logger = ServiceLocator.Current.GetInstance<ILoggerFacade>();
          }
          else
          {
            logger = DesignMode.Logger;
          }
        }

        return logger;
      }
    }

    protected IApplicationSettings ApplicationSettings
    {
      get
      {
        if (applicationSettings == null)
        {
          if (!DesignMode.IsInDesignMode)
          {
            applicationSettings = ServiceLocator.Current.GetInstance<IApplicationSettings>();
          }
          else
          {
            applicationSettings = DesignMode.ApplicationSettings;
          }
        }

        return applicationSettings;
      }
    }

    /// <summary>
    /// Derived overrides call this to release the event subscriptions; without it the event
    /// aggregator keeps delivering events to this instance while it is alive.
    /// </summary>
    public virtual void Clear()
    {
      if (editEnabledEvent != null)
      {
        editEnabledEvent.Unsubscribe(editEnabledEventSubscriptionToken);
      }

      if (unitsChangedEvent != null)
      {
        unitsChangedEvent.Unsubscribe(unitsChangedEventSubscriptionToken);
      }
    }


    protected virtual void OnEditEnabledChanged()
    {
    }

    protected virtual void OnUnitsChanged()
    {
    }


    /// <summary>
    /// The event payload is not read; IsEditingEnabled is read again from the service when a
    /// binding responds to the notice, and then the virtual hook runs.
    /// </summary>
    private void OnEditEnabledChanged(bool isEditngEnabled)
    {
      OnPropertyChanged<bool>(() => IsEditingEnabled);
      OnEditEnabledChanged();
    }

    private void OnUnitsChanged(System.EventArgs args)
    {
      OnUnitsChanged();
    }
  }
}
