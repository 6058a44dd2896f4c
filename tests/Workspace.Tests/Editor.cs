using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Threading;
using Microsoft.Practices.Prism.PubSubEvents;
using Microsoft.Practices.ServiceLocation;
using Microsoft.Practices.Unity;
using Melradex.Software.Cad.SheetMetal.DataEditor.Infrastructure;
using Melradex.Software.Cad.SheetMetal.DataEditor.Infrastructure.BaseClasses;
using Melradex.Software.Cad.SheetMetal.DataEditor.Infrastructure.Constants;
using Melradex.Software.Cad.SheetMetal.DataEditor.Infrastructure.Events;
using Melradex.Software.Cad.SheetMetal.DataEditor.Infrastructure.Interfaces;
using Melradex.Software.Cad.SheetMetal.DataEditor.ModuleWorkspace.Utility;
using Melradex.Software.Cad.SheetMetal.DataEditor.ModuleWorkspace.ViewModels;
using Melradex.Software.Cad.SheetMetal.DataEditor.ModuleWorkspace.ViewModels.Interfaces;
using Melradex.Software.Cad.SheetMetal.DataEditor.ModuleWorkspace.ViewModels.NavigatorItems;
using Melradex.Software.Cad.SheetMetal.DataEditor.Shell;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Melradex.Software.Cad.SheetMetal.DataEditor.Workspace.Tests
{
    /// <summary>
    /// The editor started once for the whole run, the way the program starts it: the start's
    /// container setup with only the dialogs and the busy cursor replaced, ModuleDataModel on a
    /// data file of the test, UnsavedDataState registered as ModuleWorkspace.Initialize does
    /// (its views need WPF), and WorkspaceViewModel resolved as the region resolves it.
    /// </summary>
    internal static class Editor
    {
        public static readonly ScriptedDialogs Dialogs = new ScriptedDialogs();
        public static readonly string DataFile = Path.Combine(Path.GetTempPath(), "DataEditorTests-" + Guid.NewGuid() + ".xml");
        public static readonly WorkspaceViewModel Workspace;

        static Editor()
        {
            var container = Bootstrapper.ConfigureContainer();
            container.RegisterInstance<IBusyState>(new ScriptedBusyState());
            container.RegisterInstance<IInteractionRequestProvider>(Dialogs);
            new ModuleDataModel.ModuleDataModel(DataFile).Initialize();
            container.RegisterInstance<IUnsavedDataState>(new UnsavedDataState());
            Workspace = container.Resolve<WorkspaceViewModel>();
        }

        public static IRepository Repository => ServiceLocator.Current.GetInstance<IRepository>("LocalContext");

        public static IEventAggregator Events => ServiceLocator.Current.GetInstance<IEventAggregator>();

        public static EnabledEditState EditState => (EnabledEditState)ServiceLocator.Current.GetInstance<IEnabledEditState>();

        public static ApplicationSettings Settings => (ApplicationSettings)ServiceLocator.Current.GetInstance<IApplicationSettings>();

        public static IContentViewModel Content => Workspace.ContentViewModel;

        /// <summary>
        /// Empty data, nothing shown, editing on, millimetre, no scripted answers left.
        /// </summary>
        public static void Reset()
        {
            Events.GetEvent<CloseContentEvent>().Publish(new CloseContentEventArgs(CloseContentRequest.Force));
            File.Delete(DataFile);
            Repository.RecreateInMemory();
            EditState.IsEditingEnabled = true;
            Settings.LengthUnit = PhysicalUnit.Millimeter;
            Dialogs.Reset();
        }

        /// <summary>
        /// Adds and saves entities made with the repository, as earlier sessions of the editor
        /// would have left them.
        /// </summary>
        public static T Saved<T>(T entity) where T : ISheetMetalData
        {
            Repository.Add(entity);
            Repository.SaveChanges();
            return entity;
        }

        /// <summary>
        /// Runs the navigator entry with the given label, as its tree item in NavigatorView does.
        /// </summary>
        public static void Navigate(string label, bool add = false)
        {
            var node = AllNodes(Workspace.NavigatorContent.Items).OfType<NavigatorItemNodeViewModel>().Single(n => n.Name == label);
            var command = add ? node.Item.AddCommand : node.Item.ShowCommand;
            Assert.True(command.CanExecute(null));
            command.Execute(null);
        }

        private static IEnumerable<INavigatorNodeViewModel> AllNodes(IEnumerable<INavigatorNodeViewModel> nodes)
        {
            foreach (var node in nodes)
            {
                yield return node;
                var container = node as ModuleWorkspace.ViewModels.BaseClasses.NavigatorContainerViewModel;
                if (container != null)
                {
                    foreach (var child in AllNodes(container.Items))
                    {
                        yield return child;
                    }
                }
            }
        }
    }

    /// <summary>
    /// Every test starts on the editor as the program shows it after start, with German number
    /// format.
    /// </summary>
    public abstract class EditorTest
    {
        protected EditorTest()
        {
            PresentationCoreStandIn.Install();
            CultureInfo.DefaultThreadCurrentCulture = Thread.CurrentThread.CurrentCulture = new CultureInfo("de-DE");
            Editor.Reset();
        }
    }

    /// <summary>
    /// Answers the dialogs from a script and records what they were asked.
    /// </summary>
    internal class ScriptedDialogs : IInteractionRequestProvider
    {
        private readonly Queue<object> answers = new Queue<object>();

        public List<string> Messages { get; } = new List<string>();

        public void Answer(params object[] scripted)
        {
            foreach (var answer in scripted)
            {
                answers.Enqueue(answer);
            }
        }

        public void Reset()
        {
            answers.Clear();
            Messages.Clear();
        }

        public bool Confirmation(string message, ConfirmationType type = ConfirmationType.Confirmation)
        {
            Messages.Add(message);
            return (bool)answers.Dequeue();
        }

        public void Notification(string message)
        {
            Messages.Add(message);
        }

        /// <summary>
        /// Scripted as "save", "discard" or "cancel".
        /// </summary>
        public bool DiscardOrSaveConfirmation(string message, out bool save, SaveConfirmationType type)
        {
            Messages.Add(message);
            var answer = (string)answers.Dequeue();
            save = answer == "save";
            return answer != "cancel";
        }

        public bool TextInput(string title, string message, string label, out string text)
        {
            Messages.Add(message);
            text = (string)answers.Dequeue();
            return text != null;
        }

        public bool LengthInput(string title, string message, string label, LengthRange range, out double systemValue)
        {
            return NumberInput(message, out systemValue);
        }

        public bool AngleInput(string title, string message, string label, AngleRange range, out double systemValue)
        {
            return NumberInput(message, out systemValue);
        }

        private bool NumberInput(string message, out double systemValue)
        {
            Messages.Add(message);
            var answer = (double?)answers.Dequeue();
            systemValue = answer ?? 0;
            return answer != null;
        }
    }

    internal class ScriptedBusyState : IBusyState
    {
        public void SetBusy()
        {
        }
    }
}
