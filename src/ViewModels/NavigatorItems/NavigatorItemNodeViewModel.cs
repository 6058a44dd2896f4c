/*
 * A tree node that pairs a fixed display name with one navigator item. It forwards the item's
 * level and its show and add commands, so the view binds to the node while the item does the work.
 * Without an item, the node reads level 0 and offers no commands.
 */
using System.Windows.Input;
using Melradex.Software.Cad.SheetMetal.DataEditor.ModuleWorkspace.ViewModels.BaseClasses;
using Melradex.Software.Cad.SheetMetal.DataEditor.ModuleWorkspace.ViewModels.Interfaces;

namespace Melradex.Software.Cad.SheetMetal.DataEditor.ModuleWorkspace.ViewModels.NavigatorItems
{
    public class NavigatorItemNodeViewModel : ViewModelBase, INavigatorNodeViewModel
    {
        private INavigatorItemViewModel item;
        private string name;
        
        public NavigatorItemNodeViewModel()
        { 
        }

        /// <summary>
        /// The parameterless constructor leaves both the name and the item null.
        /// </summary>
        public NavigatorItemNodeViewModel(string name, INavigatorItemViewModel item)
            : this()
        {
            this.name = name;
            this.item = item;
        }

        /// <summary>
        /// Set only by the constructor and never reported as changed.
        /// </summary>
        public string Name
        {
            get { return name; }
        }

        public int Level
        {
            get { return Item == null ? 0 : Item.Level; }
            // Setting a level on a node without an item is ignored and raises no change
            // notification.
            set
            {
                if (Item != null)
                {
                    Item.Level = value;
                    OnPropertyChanged(() => Level);
                }
            }
        }

        public INavigatorItemViewModel Item
        {
            get { return item; }
        }

        public ICommand ShowCommand
        {
            get { return Item == null ? null : Item.ShowCommand; }
        }

        public ICommand AddCommand
        {
            get { return Item == null ? null : Item.AddCommand; }
        }
    }
}
