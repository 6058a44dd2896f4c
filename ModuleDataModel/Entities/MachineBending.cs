/*
 * MachineBending links a sheet to a machine and owns three row tables: shortenings by angle and
 * radius, production radii by angle, and Z shortenings by offset. Each row class returns its
 * owner's matching list through Rows. The Repository.CreateMachineBending* methods build the rows
 * with their owner. Owned concatenates all three lists, so Repository.Remove deletes the rows with
 * the bending. Copy rebuilds all three lists for the clone.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.Serialization;
using Melradex.Software.Cad.SheetMetal.DataEditor.Infrastructure.Interfaces;

namespace Melradex.Software.Cad.SheetMetal.DataEditor.ModuleDataModel.Entities
{
    /// <summary>
    /// The machine-related measurements of a sheet on a machine; it owns its rows.
    /// </summary>
    [DataContract]
    public class MachineBending : Entity<IMachineBending>, IMachineBending
    {
        [DataMember]
        private ISheet sheet;

        [DataMember]
        private IMachine machine;

        /// <summary>
        /// Copy casts each element to the concrete row type, so an element from another
        /// IMachineBendingShortening implementation makes Copy throw InvalidCastException.
        /// </summary>
        [DataMember]
        private List<IMachineBendingShortening> shortenings = new List<IMachineBendingShortening>();

        [DataMember]
        private List<IMachineBendingProductionRadius> productionRadii = new List<IMachineBendingProductionRadius>();

        [DataMember]
        private List<IMachineBendingZShortening> zShortenings = new List<IMachineBendingZShortening>();

        public MachineBending(ISheet sheet, IMachine machine)
        {
            this.sheet = sheet;
            this.machine = machine;
        }

        public ISheet Sheet
        {
            get { return sheet; }
            set { SetProperty(ref sheet, value, nameof(Sheet)); }
        }

        public IMachine Machine
        {
            get { return machine; }
            set { SetProperty(ref machine, value, nameof(Machine)); }
        }

        /// <summary>
        /// Returns the live list, not a copy. The Rows overrides cast it back to IList, which
        /// succeeds because the backing field is a List.
        /// </summary>
        public ICollection<IMachineBendingShortening> MachineBendingShortenings
        {
            get { return shortenings; }
        }

        public ICollection<IMachineBendingProductionRadius> MachineBendingProductionRadii
        {
            get { return productionRadii; }
        }

        public ICollection<IMachineBendingZShortening> MachineBendingZShortenings
        {
            get { return zShortenings; }
        }

        internal override IEnumerable<Entity> Owned
        {
            // The order is shortenings, then production radii, then Z shortenings.
            // Repository.Remove snapshots this sequence with ToList before removing each row.
            get { return shortenings.Cast<Entity>().Concat(productionRadii.Cast<Entity>()).Concat(zShortenings.Cast<Entity>()); }
        }

        /// <summary>
        /// A deep copy: the rows are copied for the copy, and none of them is added yet.
        /// </summary>
        public IMachineBending Copy()
        {
            var copy = CloneEntity<MachineBending>();
            // Each row is passed through CopyFor with the clone as argument, and the results fill
            // new lists, so the clone never shares a list object with this bending.
            copy.shortenings = shortenings.Select(row => ((MachineBendingShortening)row).CopyFor(copy)).ToList();
            copy.productionRadii = productionRadii.Select(row => ((MachineBendingProductionRadius)row).CopyFor(copy)).ToList();
            copy.zShortenings = zShortenings.Select(row => ((MachineBendingZShortening)row).CopyFor(copy)).ToList();
            return copy;
        }
    }

    /// <summary>
    /// One cell of the shortening table.
    /// </summary>
    [DataContract]
    public class MachineBendingShortening : RowEntity<IMachineBendingShortening, MachineBending>, IMachineBendingShortening
    {
        [DataMember]
        private double inclusiveAngle;

        [DataMember]
        private double radius;

        /// <summary>
        /// Nullable, while Repository.CreateMachineBendingShortening passes a non-null double. A
        /// null value can come from calling this constructor directly.
        /// </summary>
        [DataMember]
        private double? shortening;

        public MachineBendingShortening(MachineBending owner, double inclusiveAngle, double radius, double? shortening)
            : base(owner)
        {
            this.inclusiveAngle = inclusiveAngle;
            this.radius = radius;
            this.shortening = shortening;
        }

        /// <summary>
        /// Read-only after construction, unlike the production-radius and Z-shortening rows, whose
        /// values have setters.
        /// </summary>
        public double InclusiveAngle
        {
            get { return inclusiveAngle; }
        }

        public double Radius
        {
            get { return radius; }
        }

        public double? Shortening
        {
            get { return shortening; }
        }

        /// <summary>
        /// The cast succeeds because MachineBendingShortenings returns the List field itself.
        /// </summary>
        protected override IList Rows(MachineBending owner)
        {
            return (IList)owner.MachineBendingShortenings;
        }
    }

    [DataContract]
    public class MachineBendingProductionRadius : RowEntity<IMachineBendingProductionRadius, MachineBending>, IMachineBendingProductionRadius
    {
        [DataMember]
        private double inclusiveAngle;

        [DataMember]
        private double productionRadius;

        /// <summary>
        /// owner is the concrete MachineBending. Repository casts the IMachineBending it receives,
        /// so another implementation fails there with InvalidCastException.
        /// </summary>
        public MachineBendingProductionRadius(MachineBending owner, double inclusiveAngle, double productionRadius)
            : base(owner)
        {
            this.inclusiveAngle = inclusiveAngle;
            this.productionRadius = productionRadius;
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

        protected override IList Rows(MachineBending owner)
        {
            return (IList)owner.MachineBendingProductionRadii;
        }
    }

    [DataContract]
    public class MachineBendingZShortening : RowEntity<IMachineBendingZShortening, MachineBending>, IMachineBendingZShortening
    {
        [DataMember]
        private double offset;

        [DataMember]
        private double zShortening;

        public MachineBendingZShortening(MachineBending owner, double offset, double zShortening)
            : base(owner)
        {
            this.offset = offset;
            this.zShortening = zShortening;
        }

        public double Offset
        {
            get { return offset; }
            set { SetProperty(ref offset, value, nameof(Offset)); }
        }

        public double ZShortening
        {
            get { return zShortening; }
            set { SetProperty(ref zShortening, value, nameof(ZShortening)); }
        }

        /// <summary>
        /// Same pattern as the other rows: the owner's live Z-shortening list, exposed as a
        /// non-generic IList.
        /// </summary>
        protected override IList Rows(MachineBending owner)
        {
            return (IList)owner.MachineBendingZShortenings;
        }
    }
}
