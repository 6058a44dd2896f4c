using Microsoft.Practices.ServiceLocation;
using Melradex.Software.Cad.SheetMetal.DataEditor.Infrastructure.Interfaces;
using Microsoft.Practices.Prism.Mvvm;
using System;
using System.Linq;

namespace Melradex.Software.Cad.SheetMetal.DataEditor.ModuleWorkspace.ViewModels.Items.Behaviors
{
    /// <summary>
    /// Klasse zum verwalten ob das Werkzeug in einer Werkzeugliste vorhanden ist.
    /// </summary>
    public class ToolListViewModelBehavior : BindableBase, IIsCheckedBehavior
    {
        /// <summary>
        /// Die Werkzeugliste.
        /// </summary>
        private IToolList toolList;

        /// <summary>
        /// Das Werkzeug.
        /// </summary>
        private ITool tool;

        /// <summary>
        /// fuehre diese Aktion aus.
        /// </summary>
        private Action action;

        /// <summary>
        /// Initialisiert eine neue Instanz der <see cref="ToolListViewModelBehavior"/> Klasse.
        /// </summary>
        /// <param name="toolList">Die Werkzeugliste.</param>
        /// <param name="tool">Das Werkzeug.</param>
        /// <param name="action">fuehre diese Aktion aus.</param>
        public ToolListViewModelBehavior(IToolList toolList, ITool tool, Action action)
        {
            this.toolList = toolList;
            this.tool = tool;
            this.action = action;
        }

        /// <summary>
        /// Gets or set ob das Werkzeug in einer Werkzeugliste vorhanden ist.
        /// </summary>
        public bool IsChecked
        {
            get
            {
                // The getter needs a non-null tool and ToolLists, though the setter checks for
                // both.
                return this.tool.ToolLists.Contains(this.toolList);
            }
            set
            {
                if (this.toolList == null || this.tool == null || this.tool.ToolLists == null) return;

                // Automatic change detection is turned off on the LocalContext repository while
                // the list is edited.
                var repo = ServiceLocator.Current.GetInstance<IRepository>("LocalContext");
                repo.AutoDetectChangesEnabled = false;

                if (value == true)
                {
                    // The Contains check keeps the tool from being listed twice in the same tool
                    // list.
                    if (this.tool.ToolLists.Contains(this.toolList) == false)
                    {
                        this.tool.ToolLists.Add(this.toolList);
                    }
                }
                else
                {
                    // Removing a list the tool does not belong to has no effect.
                    this.tool.ToolLists.Remove(this.toolList);
                }

                this.action.Invoke();

                this.OnPropertyChanged(() => this.IsChecked);

                // Detection is turned back on only on the normal path, so an exception in the
                // callback leaves it off.
                repo.AutoDetectChangesEnabled = true;
            }
        }

        /// <summary>
        /// Erzeugt eine textuelle Darstellung des aktuellen Objektes.
        /// </summary>
        /// <returns>Textuelle Darstellung des aktuellen Objektes.</returns>
        public override string ToString()
        {
            return base.ToString();
        }
    }
}
