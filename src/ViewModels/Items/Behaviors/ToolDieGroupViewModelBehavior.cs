using Microsoft.Practices.ServiceLocation;
using Melradex.Software.Cad.SheetMetal.DataEditor.Infrastructure.Constants;
using Melradex.Software.Cad.SheetMetal.DataEditor.Infrastructure.Interfaces;
using Microsoft.Practices.Prism.Mvvm;
using System;
namespace Melradex.Software.Cad.SheetMetal.DataEditor.ModuleWorkspace.ViewModels.Items.Behaviors
{
    /// <summary>
    /// Klasse zum verwalten ob das Gesenk einer Gesenk-Gruppe zugeordnet ist.
    /// </summary>
    public class ToolDieGroupViewModelBehavior : BindableBase, IIsCheckedBehavior
    {
        /// <summary>
        /// Die Gesenk-Gruppe des Gesenks.
        /// </summary>
        private IToolDieGroup toolDieGroup;
        /// <summary>
        /// Das Gesenk.
        /// </summary>
        private IToolDie toolDie;

        /// <summary>
        /// fuehre diese Aktion aus.
        /// </summary>
        private Action action;

        /// <summary>
        /// Initialisiert eine neue Instanz der <see cref="ToolDieGroupViewModelBehavior"/> Klasse.
        /// </summary>
        /// <param name="toolDie">Das Gesenk.</param>
        /// <param name="toolDieGroup">Die Gesenk-Gruppe des Gesenks.</param>
        /// <param name="action">fuehre diese Aktion aus.</param>
        public ToolDieGroupViewModelBehavior(IToolDieGroup toolDieGroup, IToolDie toolDie, Action action)
        {
            this.toolDieGroup = toolDieGroup;
            this.toolDie = toolDie;
            this.action = action;
        }

        /// <summary>
        /// Gets or set ob das Gesenk einer Gesenk-Gruppe zugeordnet ist.
        /// </summary>
        public bool IsChecked
        {
            get
            {
                // Checked means the die points to exactly this group, compared by reference; the
                // getter does not guard against a null die.
                return this.toolDieGroup == this.toolDie.ToolDieGroup;
            }
            set
            {
                if (this.toolDie == null || this.toolDieGroup == null) return;

                if (value == true)
                {
                    // Checking replaces any previous group, because a die holds only one group.
                    this.toolDie.ToolDieGroup = this.toolDieGroup;
                }
                else if (this.toolDieGroup == this.toolDie.ToolDieGroup)
                {
                    // Unchecking clears the group only if it is this one, so another group's
                    // assignment stays in place.
                    this.toolDie.ToolDieGroup = null;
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
