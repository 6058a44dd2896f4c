using System;
using Microsoft.Practices.Prism.PubSubEvents;
using Melradex.Software.Cad.SheetMetal.DataEditor.Infrastructure.BaseClasses;
using Melradex.Software.Cad.SheetMetal.DataEditor.Infrastructure.Constants;
using Melradex.Software.Cad.SheetMetal.DataEditor.Infrastructure.Events;
using Melradex.Software.Cad.SheetMetal.DataEditor.Infrastructure.Interfaces;

namespace Melradex.Software.Cad.SheetMetal.DataEditor.Infrastructure
{
    /// <summary>
    /// The display settings of the host. Lengths are shown in millimetre with two decimal places
    /// until the host changes the unit; a change publishes UnitsChangedEvent.
    /// </summary>
    public class ApplicationSettings : IApplicationSettings
    {
        private readonly IEventAggregator eventAggregator;
        private PhysicalUnit lengthUnit = PhysicalUnit.Millimeter;

        public ApplicationSettings(IEventAggregator eventAggregator)
        {
            this.eventAggregator = eventAggregator;
        }

        public PhysicalUnit LengthUnit
        {
            get { return lengthUnit; }
            set
            {
                if (lengthUnit != value)
                {
                    lengthUnit = value;
                    eventAggregator.GetEvent<UnitsChangedEvent>().Publish(EventArgs.Empty);
                }
            }
        }

        /// <summary>
        /// Two places in millimetre, three in inch.
        /// </summary>
        public int LengthNumberOfDecimalPlaces
        {
            get { return lengthUnit == PhysicalUnit.Inch ? 3 : 2; }
        }

        public UnitSystemType UnitSystemType
        {
            get { return lengthUnit == PhysicalUnit.Inch ? UnitSystemType.Imperial : UnitSystemType.Metric; }
        }
    }

    /// <summary>
    /// Whether data may be edited; editing starts enabled, and a change publishes
    /// EditEnabledChangedEvent.
    /// </summary>
    public class EnabledEditState : IEnabledEditState
    {
        private readonly IEventAggregator eventAggregator;
        private bool isEditingEnabled = true;

        public EnabledEditState(IEventAggregator eventAggregator)
        {
            this.eventAggregator = eventAggregator;
        }

        public bool IsEditingEnabled
        {
            get { return isEditingEnabled; }
            set
            {
                if (isEditingEnabled != value)
                {
                    isEditingEnabled = value;
                    eventAggregator.GetEvent<EditEnabledChangedEvent>().Publish(value);
                }
            }
        }
    }
}
