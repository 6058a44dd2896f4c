/*
 * Models a named navigator tree node whose children sit in an observable collection, each kept one
 * level deeper than this node. Setting Level pushes the new depth to existing children, and
 * AddChild sets it on new ones.
 */
#region Using

using System;
using System.Collections.ObjectModel;
using System.Windows.Input;
using Melradex.Software.Cad.SheetMetal.DataEditor.ModuleWorkspace.ViewModels.Interfaces;

#endregion

namespace Melradex.Software.Cad.SheetMetal.DataEditor.ModuleWorkspace.ViewModels.BaseClasses
{
	public abstract class NavigatorContainerViewModel : ViewModelBase, INavigatorNodeViewModel
	{
		#region Fields

		private readonly ObservableCollection<INavigatorNodeViewModel> items =
			new ObservableCollection<INavigatorNodeViewModel>();

		private string name;

		private int level;

		#endregion

		#region Constructor

		public NavigatorContainerViewModel()
		{
			level = 0;
		}

		#endregion

		#region Properties

		public string Name
		{
			get { return name; }
			set { SetProperty(ref name, value, "Name"); }
		}

		public int Level
		{
			get { return level; }
			set
			{
				// Children are updated even when the value is unchanged; setting 2 gives every
				// current child level 3.
				SetProperty(ref level, value, "Level");

				//
				//  Update our child's level.
				//
				foreach (var viewModel in items)
					viewModel.Level = level + 1;
			}
		}

		public ObservableCollection<INavigatorNodeViewModel> Items
		{
			get { return items; }
		}

		public Type ViewModelType
		{
			get { return GetType(); }
		}

		public ICommand ShowCommand
		{
			get { return null; }
		}

		#endregion

		#region Methods

		public void AddChild(INavigatorNodeViewModel child)
		{
			items.Add(child);
			// The level is set after insertion; a child added under a level-1 node gets level 2,
			// and adding the same child twice lists it twice.
			child.Level = level + 1;
		}

		#endregion
	}
}
