using Microsoft.Practices.ServiceLocation;
using Melradex.Software.Cad.SheetMetal.DataEditor.Infrastructure.Constants;
using Melradex.Software.Cad.SheetMetal.DataEditor.Infrastructure.Interfaces;
using Microsoft.Practices.Prism.Mvvm;
using System;

namespace Melradex.Software.Cad.SheetMetal.DataEditor.ModuleWorkspace.ViewModels.Items.Behaviors
{
    /// <summary>
    /// Klasse zum verwalten ob der Stempel einer Stempel-Gruppe zugeordnet ist.
    /// </summary>
    public class ToolPistonGroupViewModelBehavior : BindableBase, IIsCheckedBehavior
    {
        /// <summary>
        /// Die Stempel-Gruppe des Stempels.
        /// </summary>
        private IToolPistonGroup toolPistonGroup;
        
        /// <summary>
        /// Der Stempel
        /// </summary>
        private IToolPiston toolPiston;

        /// <summary>
        /// fuehre diese Aktion aus.
        /// </summary>
        private Action action;

        /// <summary>
        /// Initialisiert eine neue Instanz der <see cref="ToolPistonGroupViewModelBehavior"/> Klasse.
        /// </summary>
        /// <param name="toolPiston">Der Stempel.</param>
        /// <param name="toolPistonGroup">Die Stempel-Gruppe des Stempels.</param>
        /// <param name="action">fuehre diese Aktion aus.</param>
        public ToolPistonGroupViewModelBehavior(IToolPistonGroup toolPistonGroup, IToolPiston toolPiston, Action action)
        {
            this.toolPistonGroup = toolPistonGroup;
            this.toolPiston = toolPiston;
            this.action = action;
        }

        /// <summary>
        /// Gets or set ob der Stempel einer Stempel-Gruppe zugeordnet ist.
        /// </summary>
        public bool IsChecked
        {
            get
            {
                // Checked means the punch points to exactly this group, compared by reference; the
                // getter does not guard against a null punch.
                return this.toolPistonGroup == this.toolPiston.ToolPistonGroup;
            }
            set
            {
                if (this.toolPiston == null || this.toolPistonGroup == null) return;

                if (value == true)
                {
                    // Checking replaces any previous group, because a punch holds only one group.
                    this.toolPiston.ToolPistonGroup = this.toolPistonGroup;
                }
                else if (this.toolPistonGroup == this.toolPiston.ToolPistonGroup)
                {
                    // Unchecking clears the group only if it is this one, so another group's
                    // assignment stays in place.
                    this.toolPiston.ToolPistonGroup = null;
                }

                // The callback runs even when nothing changed, after the assignment and before the
                // change notification.
                this.action.Invoke();

                this.OnPropertyChanged(() => this.IsChecked);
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
