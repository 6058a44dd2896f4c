/*
 * Exposes the sheet and machine of a machine bending item as read-only properties that return null
 * when no item is attached, and forwards the item's change notifications for those two properties.
 */
using System.Linq.Expressions;
using Microsoft.Practices.Prism.Mvvm;
using Melradex.Software.Cad.SheetMetal.DataEditor.Infrastructure.Interfaces;
using Melradex.Software.Cad.SheetMetal.DataEditor.ModuleWorkspace.ViewModels.BaseClasses;

namespace Melradex.Software.Cad.SheetMetal.DataEditor.ModuleWorkspace.ViewModels.Items
{
	public class MachineBendingViewModel : CollectionItemViewModel<IMachineBending>
	{
		#region Construction and Destruction

		public MachineBendingViewModel()
		{
		}

		#endregion

		#region Public Methods

		public ISheet Sheet
		{
			get
			{
				if (HasItem)
				{
					return Item.Sheet;
				}
					
				return null;
			}
		}

		public IMachine Machine
		{
			get
			{
				if (HasItem)
				{
					return Item.Machine;
				}
				
				return null;
			}
		}
		#endregion
		
		#region Protected Methods

		protected override void OnSetPropertiesFromItem()
		{
			if (HasItem)
			{
				OnItemPropertyChanged(() => Item.Sheet);

				OnItemPropertyChanged(() => Item.Machine);
			}
		}

		/// <summary>
		/// Returns straight after a Sheet match, since one name cannot also equal "Machine". Any
		/// other name raises no notification.
		/// </summary>
		protected override void OnItemPropertyChanged(string itemPropertyName)
		{
			string sheetPropertyName = PropertySupport.ExtractPropertyName(() => Item.Sheet);
			if (itemPropertyName.Equals(sheetPropertyName, System.StringComparison.Ordinal))
			{
				OnPropertyChanged(() => Sheet);

				return;
			}

			string machinePropertyName = PropertySupport.ExtractPropertyName(() => Item.Machine);
			if (itemPropertyName.Equals(machinePropertyName, System.StringComparison.Ordinal))
			{
				OnPropertyChanged(() => Machine);
			}
		}

		#endregion
	}
}
