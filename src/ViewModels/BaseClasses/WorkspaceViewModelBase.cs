using System;
using System.ComponentModel;
using System.Linq.Expressions;
using System.Windows.Input;

using Microsoft.Practices.Prism.Commands;
using Microsoft.Practices.Prism.Mvvm;
using Microsoft.Practices.ServiceLocation;

using Melradex.Software.Cad.SheetMetal.DataEditor.Infrastructure.Constants;
using Melradex.Software.Cad.SheetMetal.DataEditor.Infrastructure.Interfaces;
using Melradex.Software.Cad.SheetMetal.DataEditor.Infrastructure.MockUps;
using Melradex.Software.Cad.SheetMetal.DataEditor.ModuleWorkspace.ViewModels.Interfaces;

namespace Melradex.Software.Cad.SheetMetal.DataEditor.ModuleWorkspace.ViewModels.BaseClasses
{
   /// <summary>
   /// Base class for a workspace that shows one content view model at a time, remembers the
   /// previously shown content, and manages apply and cancel with user confirmation.
   /// </summary>
   public abstract class WorkspaceViewModelBase : ViewModelBase
   {
      #region non-public data

      private readonly DelegateCommand applyCommand;
      private readonly DelegateCommand cancelCommand;
      private NavigatorViewModel navigatorContent;
      private IContentViewModel contentViewModel;
      private IContentViewModel lastContentViewModel;
      private string statusMessage = string.Empty;
      /// <summary>
      /// Static, so all workspaces share one busy-state instance, resolved once on first use.
      /// </summary>
      private static IBusyState busyState;

      #endregion

      #region constructors

      public WorkspaceViewModelBase()
      {
         applyCommand = new DelegateCommand(ApplyAction, CanApplyAction);
         cancelCommand = new DelegateCommand(CancelAction, CanCancelAction);
         navigatorContent = new NavigatorViewModel();
         // The service locator has no container in the designer, so the provider stays null there.
         if (!DesignMode.IsInDesignMode)
         {
            RequestProvider = ServiceLocator.Current.GetInstance<IInteractionRequestProvider>();
         }
      }

      #endregion

      #region public members

      #region public properties

      #region properties for the central part view and its toolbar

      public string Title
      {
         get
         {
            if (ContentViewModel != null)
            {
               return ContentViewModel.Title;
            }
            return string.Empty;
         }
      }

      public string StatusMessage
      {
         get
         {
            return statusMessage;
         }
         protected set
         {
            if (!statusMessage.Equals(value, StringComparison.Ordinal))
            {
               statusMessage = value;
               OnPropertyChanged(() => StatusMessage);
            }
         }
      }

      #endregion

      #region the Navigator

      public NavigatorViewModel NavigatorContent
      {
         get
         {
            return navigatorContent;
         }
      }

      #endregion

      #region the ContentViewModel

      public IContentViewModel ContentViewModel
      {
         get
         {
            return contentViewModel;
         }
         // Switches the content: detaches the old one, decides whether it becomes the "last
         // content", attaches the new one and refreshes the bindings and commands.
         protected set
         {
            if (contentViewModel != null)
            {
               // Deregister from old content view model
               OnDeactivateContentViewModel(contentViewModel);
               contentViewModel.PropertyChanged -= ContentViewModel_PropertyChanged;

               // Store information about the current content view model for later:
               if (contentViewModel.HasContent)
               {
                  // Only one previous content is kept; a different predecessor is cleared before
                  // being replaced, unless it is the one being activated now.
                  if (lastContentViewModel != null && !ReferenceEquals(lastContentViewModel, value))
                  {
                     lastContentViewModel.Clear();
                  }
                  lastContentViewModel = contentViewModel;
                  OnPropertyChanged(() => HasLastContent);
               }
               else
               {
                  // Returning to the remembered content makes it current, so it is no longer kept
                  // as "last".
                  if (lastContentViewModel != null && ReferenceEquals(lastContentViewModel, value))
                  {
                     lastContentViewModel = null;
                     OnPropertyChanged(() => HasLastContent);
                  }
               }
            }
            else
            {
               if (lastContentViewModel != null && ReferenceEquals(lastContentViewModel, value))
               {
                  lastContentViewModel = null;
                  OnPropertyChanged(() => HasLastContent);
               }
            }

            // Store the new ContentViewModel (it cannot be set before now!)
            contentViewModel = value;

            // Reset first so an old message never stays when the new content is null.
            StatusMessage = string.Empty;

            if (contentViewModel != null)
            {
               contentViewModel.PropertyChanged += ContentViewModel_PropertyChanged;
               StatusMessage = contentViewModel.Error;
               OnActivateContentViewModel(contentViewModel);
            }
            OnPropertyChanged(() => ContentViewModel);
            OnPropertyChanged(() => HasContent);
            OnPropertyChanged(() => Title);

            applyCommand.RaiseCanExecuteChanged();
            cancelCommand.RaiseCanExecuteChanged();
            OnContentViewModelChanged();
            OnLastContentViewModelChanged();
         }
      }

      public bool HasContent
      {
         get
         {
            return (ContentViewModel != null);
         }
      }

      public bool HasLastContent
      {
         get
         {
            return (lastContentViewModel != null);
         }
      }

      public bool HasItemContent
      {
         get
         {
            return HasContent && (ContentViewModel is IItemContentViewModel);
         }
      }

      public bool HasItemsCollectionContent
      {
         get
         {
            return HasContent && (ContentViewModel is IItemsCollectionContentViewModel);
         }
      }

      #endregion

      #region there main commands 

      public ICommand ApplyCommand
      {
         get
         {
            return applyCommand;
         }
      }

      public ICommand CancelCommand
      {
         get
         {
            return cancelCommand;
         }
      }

      #endregion

      #endregion

      #region public methods

      /// <summary>
      /// Leaves the current content as if switching away, asking the user to save or discard
      /// changes. Returns false when the user declines and the content must stay.
      /// </summary>
      public bool SaveModifiedData()
      {
         bool repositoryIsRecreated;
         return TryLeaveContentViewModel(false, out repositoryIsRecreated);
      }

      #endregion

      #endregion

      #region non-public stuff

      #region non-public properties

      /// <summary>
      /// Null in design mode.
      /// </summary>
      protected IInteractionRequestProvider RequestProvider { get; private set; }

      /// <summary>
      /// Null in design mode, since the locator is not consulted there.
      /// </summary>
      protected IBusyState BusyState
      {
         get
         {
            if (busyState == null)
            {
               if (!DesignMode.IsInDesignMode)
               {
                  busyState = ServiceLocator.Current.GetInstance<IBusyState>();
               }
            }
            return busyState;
         }
      }

      #endregion

      #region non-public methods

      protected abstract void OnContentViewModelChanged();

      protected abstract void OnLastContentViewModelChanged();

      protected abstract void OnActivateContentViewModel(IContentViewModel contentViewModel);

      protected abstract void OnDeactivateContentViewModel(IContentViewModel contentViewModel);

      protected abstract void OnContentViewModelPropertyChanged(string propertyName);

      #region commands' handler

      /// <summary>
      /// Runs the whole apply sequence only if the check still holds at execution time, since the
      /// state may have changed after the button was enabled.
      /// </summary>
      private bool CanApplyAction()
      {
         // Apply Command is executable if we have content which is valid and modified
         return (IsEditingEnabled && (ContentViewModel != null) && ContentViewModel.IsModified && !ContentViewModel.HasError);
      }

      private void ApplyAction()
      {
         if (CanApplyAction())
         {
            DoApply();
         }
      }

      private bool CanCancelAction()
      {
         // Cancel Command is executable if we have modified content
         return (IsEditingEnabled && (ContentViewModel != null) && ContentViewModel.IsModified);
      }

      /// <summary>
      /// Discarding always needs the user's confirmation.
      /// </summary>
      private void CancelAction()
      {
         // Cancel Command is executable if we have modified content
         if (CanCancelAction() && RequestProvider.Confirmation(Localization.GetLocalizedMelradexMessage(60618, "Sollen die geänderten Daten verworfen werden?"), ConfirmationType.WarningYesNo))
         {
            DoCancel();
         }
      }

      #endregion

      #region Apply/Cancel/Clear functions

      /// <summary>
      /// Refreshes the remembered content from the repository before showing it again; content that
      /// has become empty is not reactivated.
      /// </summary>
      protected void ActivateLastContent()
      {
         if (lastContentViewModel != null && lastContentViewModel.HasContent)
         {
            lastContentViewModel.Refresh();
            ContentViewModel = lastContentViewModel;
         }
      }

      /// <summary>
      /// Detaches and clears both the current and the remembered content. The setter is bypassed,
      /// so the current content is never moved into the last-content slot.
      /// </summary>
      protected void ClearContentViewModels()
      {
         if (contentViewModel != null)
         {
            // Deregister from old content view model
            OnDeactivateContentViewModel(contentViewModel);
            contentViewModel.PropertyChanged -= ContentViewModel_PropertyChanged;

            // Deregister from old content view model and clear this pane view:
            contentViewModel.Clear();
            contentViewModel = null;

            OnPropertyChanged(() => ContentViewModel);
            OnPropertyChanged(() => HasContent);
            OnPropertyChanged(() => Title);
         }

         if (lastContentViewModel != null)
         {
            // clear the last content view model:
            lastContentViewModel.Clear();
            lastContentViewModel = null;
            OnPropertyChanged(() => HasLastContent);
         }

         StatusMessage = string.Empty;

         applyCommand.RaiseCanExecuteChanged();
         cancelCommand.RaiseCanExecuteChanged();
         OnContentViewModelChanged();
         OnLastContentViewModelChanged();
      }

      protected void ClearLastContentViewModel()
      {
         if (lastContentViewModel != null)
         {
            // clear the last content view model:
            lastContentViewModel.Clear();
            lastContentViewModel = null;
            OnLastContentViewModelChanged();
            OnPropertyChanged(() => HasLastContent);
         }
      }

      /// <summary>
      /// Returns true when the current content may be left. isRepositoryRecreated is true only
      /// after changes were discarded, because the repository is then rebuilt in memory and callers
      /// must reload data they hold.
      /// </summary>
      protected bool TryLeaveContentViewModel(bool isNewContentAdded, out bool isRepositoryRecreated)
      {
         // When we have content from an ItemsCollectionContentViewModel (especially e.g. the
         // ConfigurationContainer)
         // and we must show content of another ItemsCollectionContentViewModel (in this example the
         // SettingContainer)
         // we may not remain at the old content, because the other ItemsCollectionContentViewModel
         // requires an open configuration.
         // At this case we must verify, that an old modified content will be closed without any changes
         // and that the repository state is recreated as well.

         var returnValue = false;
         isRepositoryRecreated = false;

         if (ContentViewModel != null)
         {
            // When we have content (this is only relevant in case of PanelViews!)
            // we must verify, that an old modified content will be closed without any changes
            // and that the repository state is recreated as well.

            if (ContentViewModel.IsModified)
            {
               // check for errors in the formerly modified content
               if (ContentViewModel.HasError)
               {
                  // With an error the data cannot be saved, so adding new content is refused
                  // outright.
                  if (isNewContentAdded)
                  {
                     // When newly created content may not be added due to an error state we should inform the user
                     RequestProvider.Notification(Localization.GetLocalizedMelradexMessage(60795, "Die aktuellen Daten enthalten einen Fehler, daher können Sie keinen neuen Eintrag erzeugen."));
                  }
                  else
                  {
                     // We ask the user, whether he wants to discard the content.
                     if (RequestProvider.Confirmation(Localization.GetLocalizedMelradexMessage(60796, "Sollen die geänderten Daten verworfen werden?"), ConfirmationType.WarningYesNo))
                     {
                        // OK, then do a cancel and return OK
                        DoCancel();
                        isRepositoryRecreated = true;
                        returnValue = true;
                     }
                  }
               }
               else
               {
                  // How does the user want to leave a modified content
                  if (isNewContentAdded)
                  {
                     // We are asking the user to save
                     // his changes, because insertion of new data is impossible without saving
                     if (RequestProvider.Confirmation(Localization.GetLocalizedMelradexMessage(60797, "Zum Erzeugen eines neuen Eintrags müssen die geänderten Daten gespeichert werden. \nSollen die aktuellen Daten gespeichert werden?"), ConfirmationType.WarningYesNo))
                     {
                        // OK, then do an apply and return OK
                        DoApply();
                        returnValue = true;
                     }
                  }
                  else
                  {
                     // We leave an old content by our own,
                     // so lets ask the user, whether he wants do save or discard his changes
                     var reactToApplyCommand = false;
                     if (RequestProvider.DiscardOrSaveConfirmation(Localization.GetLocalizedMelradexMessage(60798, "Sollen die geänderten Daten verworfen oder gespeichert werden?"), out reactToApplyCommand, SaveConfirmationType.WarningDiscardOrSave))
                     {
                        // In dependence of the user's decision we have to call
                        // ApplyAction or CancelAction which recreates the repository state!
                        if (reactToApplyCommand)
                        {
                           DoApply();
                        }
                        else
                        {
                           DoCancel();
                           // Applying keeps the repository, so the flag is set only on discard.
                           isRepositoryRecreated = true;
                        }

                        returnValue = true; // In any cases we return OK
                     }
                  }
               }
            }
            else
            {
               returnValue = true; // The content was not modified, so we may leave it.
            }
         }
         else
         {
            returnValue = true; // We had no previously active content before, so we may leave the content.
         }

         return returnValue;
      }

      /// <summary>
      /// Saves the repository and refreshes the views. The check is repeated here because the
      /// caller's state may be stale.
      /// </summary>
      private void DoApply()
      {
         if (!ContentViewModel.HasError)
         {
            BusyState.SetBusy();

            // First let the top content view model write it's data in the repository
            if (ContentViewModel is INeedsFlushToRepository)
            {
               (ContentViewModel as INeedsFlushToRepository).FlushToRepository();
            }

            ServiceLocator.Current.GetInstance<IRepository>("LocalContext").SaveChanges();
            ContentViewModel.Refresh();

            // New created content is no longer new after apply (new items are added to an ItemsCollection,
            // but a new ConfigurationContainer and SettingsContainer must be selectable using the TreeView,
            // when the user saves the new configuration name or setting name).
            if (this.HasItemContent)
            {
               (ContentViewModel as IItemContentViewModel).IsNew = false;
            }

            StatusMessage = Localization.GetLocalizedMelradexMessage(60619, "Geänderte Daten übernommen.");
            if (ContentViewModel.HasError)
            {
               StatusMessage = ContentViewModel.Error;
            }

            // Dispose the new content if required
            if (!ContentViewModel.HasContent)
            {
               ContentViewModel = null;
            }

            if (HasLastContent)
            {
               lastContentViewModel.Refresh();
               // A remembered content that no longer exists after saving is forgotten; it is not
               // cleared here, unlike in DoCancel.
               if (!lastContentViewModel.HasContent)
               {
                  lastContentViewModel = null;
                  OnLastContentViewModelChanged();
                  OnPropertyChanged(() => HasLastContent);
               }
            }
         }
      }

      /// <summary>
      /// Rebuilds the repository in memory, discarding all unsaved changes. New item content is
      /// cleared because its entity no longer exists.
      /// </summary>
      private void DoCancel()
      {
         BusyState.SetBusy();

         // Discard all changes in the repository if the content was new
         if (this.HasItemContent)
         {
            IItemContentViewModel itemContentViewModel = ContentViewModel as IItemContentViewModel;
            if (itemContentViewModel.IsNew)
            {
               ServiceLocator.Current.GetInstance<IRepository>("LocalContext").RecreateInMemory();
               itemContentViewModel.Clear();
            }
            else
            {
               ServiceLocator.Current.GetInstance<IRepository>("LocalContext").RecreateInMemory();
               contentViewModel.Refresh();
            }
         }
         else
         {
            ServiceLocator.Current.GetInstance<IRepository>("LocalContext").RecreateInMemory();
            contentViewModel.Refresh();
         }

         // Dispose the new content if required
         if (!ContentViewModel.HasContent)
         {
            contentViewModel.Clear();
            ContentViewModel = null;
         }

         if (HasLastContent)
         {
            lastContentViewModel.Refresh();
            if (!lastContentViewModel.HasContent)
            {
               lastContentViewModel.Clear();
               lastContentViewModel = null;
               OnLastContentViewModelChanged();
               OnPropertyChanged(() => HasLastContent);
            }
         }

         StatusMessage = string.Empty;
      }

      #endregion

      #endregion

      #region non-public methods caused by event subscribtions
      #region PropertyChanged Event Subscriptions

      /// <summary>
      /// Keeps the commands and status in step with the content: IsModified affects both commands,
      /// HasError only apply.
      /// </summary>
      private void ContentViewModel_PropertyChanged(object sender, PropertyChangedEventArgs e)
      {
         if (e.PropertyName.Equals(PropertySupport.ExtractPropertyName(() => ContentViewModel.IsModified), StringComparison.Ordinal))
         {
            applyCommand.RaiseCanExecuteChanged();
            cancelCommand.RaiseCanExecuteChanged();
         }
         else if (e.PropertyName.Equals(PropertySupport.ExtractPropertyName(() => ContentViewModel.HasError), StringComparison.Ordinal))
         {
            applyCommand.RaiseCanExecuteChanged();
         }

         // The status is recomputed on every property change, so it replaces any earlier message,
         // including the one shown after apply.
         if (ContentViewModel.HasError)
         {
            StatusMessage = contentViewModel.Error;
         }
         else
         {
            StatusMessage = string.Empty;
         }

         OnContentViewModelPropertyChanged(e.PropertyName);
      }

      #endregion
      #endregion

      #endregion
   }
}
