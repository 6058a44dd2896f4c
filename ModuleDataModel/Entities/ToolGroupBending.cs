/*
 * ToolGroupBending links a sheet to a pair of tool groups and owns a list of measurement rows
 * (angle, production radius, shortening). Repository.Remove deletes it when its sheet is removed
 * and removes its rows through Owned. Repository.GetToolGroupPairs reads its two groups and its
 * sheet to find matching pairs. Validation only checks that a sheet is set.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.Serialization;
using Melradex.Software.Cad.SheetMetal.DataEditor.Infrastructure.Interfaces;

namespace Melradex.Software.Cad.SheetMetal.DataEditor.ModuleDataModel.Entities
{
    /// <summary>
    /// The tool-related measurements of a sheet with an upper and a lower tool group; it owns its
    /// rows.
    /// </summary>
    [DataContract]
    public class ToolGroupBending : Entity<IToolGroupBending>, IToolGroupBending
    {
        [DataMember]
        private ISheet sheet;

        [DataMember]
        private IToolPistonGroup toolPistonGroup;

        [DataMember]
        private IToolDieGroup toolDieGroup;

        /// <summary>
        /// Copy casts each element to ToolGroupBendingMeasurements, so only rows of that class can
        /// be copied.
        /// </summary>
        [DataMember]
        private List<IToolGroupBendingMeasurements> measurements = new List<IToolGroupBendingMeasurements>();

        /// <summary>
        /// None of the three arguments is checked here. A null sheet is reported by Check, and
        /// GetToolGroupPairs skips bendings with any of them null.
        /// </summary>
        public ToolGroupBending(ISheet sheet, IToolPistonGroup toolPistonGroup, IToolDieGroup toolDieGroup)
        {
            this.sheet = sheet;
            this.toolPistonGroup = toolPistonGroup;
            this.toolDieGroup = toolDieGroup;
        }

        public ISheet Sheet
        {
            get { return sheet; }
            set { SetProperty(ref sheet, value, nameof(Sheet)); }
        }

        public IToolPistonGroup ToolPistonGroup
        {
            get { return toolPistonGroup; }
            set { SetProperty(ref toolPistonGroup, value, nameof(ToolPistonGroup)); }
        }

        public IToolDieGroup ToolDieGroup
        {
            get { return toolDieGroup; }
            set { SetProperty(ref toolDieGroup, value, nameof(ToolDieGroup)); }
        }

        public ICollection<IToolGroupBendingMeasurements> ToolGroupBendingMeasurements
        {
            get { return measurements; }
        }

        internal override IEnumerable<Entity> Owned
        {
            // Repository.Remove snapshots this with ToList and removes every measurement before
            // the bending's own removal event is published.
            get { return measurements.Cast<Entity>(); }
        }

        protected override string[] CheckedProperties
        {
            get { return new[] { nameof(Sheet) }; }
        }

        protected override string Check(string propertyName)
        {
            // Unlike Sheet.Check, no base check runs. Every property other than Sheet yields an
            // empty string, and a null sheet yields the message.
            return propertyName == nameof(Sheet) && sheet == null ? "Das Blech muss festgelegt werden." : string.Empty;
        }

        /// <summary>
        /// A deep copy: the measurements are copied for the copy, and none of them is added yet.
        /// </summary>
        public IToolGroupBending Copy()
        {
            var copy = CloneEntity<ToolGroupBending>();
            // The rows go through CopyFor with the clone and into a new list, so the clone's list
            // is a separate object from this one.
            copy.measurements = measurements.Select(row => ((ToolGroupBendingMeasurements)row).CopyFor(copy)).ToList();
            return copy;
        }
    }

    [DataContract]
    public class ToolGroupBendingMeasurements : RowEntity<IToolGroupBendingMeasurements, ToolGroupBending>, IToolGroupBendingMeasurements
    {
        [DataMember]
        private double inclusiveAngle;

        [DataMember]
        private double productionRadius;

        [DataMember]
        private double shortening;

        /// <summary>
        /// All three measurements are non-nullable here, unlike
        /// MachineBendingShortening.Shortening.
        /// </summary>
        public ToolGroupBendingMeasurements(ToolGroupBending owner, double inclusiveAngle, double productionRadius, double shortening)
            : base(owner)
        {
            this.inclusiveAngle = inclusiveAngle;
            this.productionRadius = productionRadius;
            this.shortening = shortening;
        }

        public double InclusiveAngle
        {
            get { return inclusiveAngle; }
            set { SetProperty(ref inclusiveAngle, value, nameof(InclusiveAngle)); }
        }

        public double ProductionRadius
        {
            get { return productionRadius; }
            set { SetProperty(ref productionRadius, value, nameof(ProductionRadius)); }
        }

        public double Shortening
        {
            get { return shortening; }
            set { SetProperty(ref shortening, value, nameof(Shortening)); }
        }

        /// <summary>
        /// The cast works because ToolGroupBendingMeasurements returns the List field itself.
        /// </summary>
        protected override IList Rows(ToolGroupBending owner)
        {
            return (IList)owner.ToolGroupBendingMeasurements;
        }
    }
}
