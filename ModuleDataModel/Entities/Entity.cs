using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Globalization;
using System.Linq;
using System.Reflection;
using System.Runtime.Serialization;
using Microsoft.Practices.Prism.PubSubEvents;
using Melradex.Software.Cad.SheetMetal.DataEditor.Infrastructure.Events;
using Melradex.Software.Cad.SheetMetal.DataEditor.Infrastructure.Interfaces;

namespace Melradex.Software.Cad.SheetMetal.DataEditor.ModuleDataModel.Entities
{
    /// <summary>
    /// The base of every entity. The fields marked [DataMember] are what is saved; they are also
    /// the state that HasChanges compares with the saved one. The key stays the same across saving
    /// and reading, so LoadEntity finds the current instance of an entity.
    /// </summary>
    [DataContract]
    public abstract class Entity : ISheetMetalData
    {
        private static readonly Dictionary<Type, FieldInfo[]> dataFields = new Dictionary<Type, FieldInfo[]>();

        [DataMember]
        private Guid key = Guid.NewGuid();

        public event PropertyChangedEventHandler PropertyChanged;

        internal Guid Key
        {
            get { return key; }
        }

        /// <summary>
        /// The repository the entity was created by or read into; it serves the inverse
        /// navigations. Not saved.
        /// </summary>
        internal Repository Context { get; set; }

        /// <summary>
        /// The entity whose collection holds this one (a bending for its rows), or null.
        /// </summary>
        internal virtual Entity Owner
        {
            get { return null; }
        }

        /// <summary>
        /// The entities that are removed together with this one.
        /// </summary>
        internal virtual IEnumerable<Entity> Owned
        {
            get { return Enumerable.Empty<Entity>(); }
        }

        #region IDataErrorInfo

        public string Error
        {
            get { return string.Join(Environment.NewLine, CheckedProperties.Select(name => this[name]).Where(message => message.Length > 0)); }
        }

        public string this[string columnName]
        {
            get { return Check(columnName) ?? string.Empty; }
        }

        /// <summary>
        /// The properties whose messages make up Error.
        /// </summary>
        protected virtual string[] CheckedProperties
        {
            get { return new string[0]; }
        }

        /// <summary>
        /// The German message for the property, or an empty string.
        /// </summary>
        protected virtual string Check(string propertyName)
        {
            return string.Empty;
        }

        #endregion

        /// <summary>
        /// Called after the entity was added; a row puts itself into its owner's collection.
        /// </summary>
        internal virtual void OnAdded()
        {
        }

        /// <summary>
        /// Publishes ItemAddedEvent or ItemDeletedEvent with the entity's interface.
        /// </summary>
        internal abstract void Publish(IEventAggregator eventAggregator, bool added);

        /// <summary>
        /// The saved fields as one text; equal texts mean equal data.
        /// </summary>
        internal string GetState()
        {
            return string.Join("|", DataFields(GetType()).Select(field => Format(field.GetValue(this))));
        }

        /// <summary>
        /// Clears the references to a removed entity and takes it out of this entity's collections.
        /// </summary>
        internal void Detach(Entity removed)
        {
            foreach (var field in DataFields(GetType()))
            {
                var value = field.GetValue(this);
                var list = value as IList;
                if (ReferenceEquals(value, removed))
                {
                    var error = Error;
                    field.SetValue(this, null);
                    OnPropertyChanged(char.ToUpperInvariant(field.Name[0]) + field.Name.Substring(1), error);
                }
                else if (list != null && list.Contains(removed))
                {
                    list.Remove(removed);
                }
            }
        }

        protected void SetProperty<T>(ref T field, T value, string propertyName)
        {
            if (!EqualityComparer<T>.Default.Equals(field, value))
            {
                var error = Error;
                field = value;
                OnPropertyChanged(propertyName, error);
            }
        }

        /// <summary>
        /// A detached copy with a new key and no subscribers; collections are still shared and
        /// must be replaced by the caller.
        /// </summary>
        protected T CloneEntity<T>() where T : Entity
        {
            var copy = (T)MemberwiseClone();
            ((Entity)copy).key = Guid.NewGuid();
            ((Entity)copy).PropertyChanged = null;
            return copy;
        }

        private void OnPropertyChanged(string propertyName, string previousError)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
            if (Error != previousError)
            {
                PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(Error)));
            }
        }

        private static IEnumerable<FieldInfo> DataFields(Type type)
        {
            lock (dataFields)
            {
                FieldInfo[] fields;
                if (!dataFields.TryGetValue(type, out fields))
                {
                    var all = new List<FieldInfo>();
                    for (var current = type; current != typeof(object); current = current.BaseType)
                    {
                        all.AddRange(current.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)
                            .Where(field => field.IsDefined(typeof(DataMemberAttribute), false)));
                    }

                    fields = all.ToArray();
                    dataFields.Add(type, fields);
                }

                return fields;
            }
        }

        private static string Format(object value)
        {
            var entity = value as Entity;
            var dictionary = value as IDictionary;
            if (entity != null)
            {
                return entity.key.ToString();
            }

            if (dictionary != null)
            {
                return string.Join(";", dictionary.Keys.Cast<object>().Select(k => Format(k) + "=" + Format(dictionary[k])).OrderBy(s => s, StringComparer.Ordinal));
            }

            if (value is IEnumerable && !(value is string))
            {
                return "[" + string.Join(",", ((IEnumerable)value).Cast<object>().Select(Format)) + "]";
            }

            return value is double ? ((double)value).ToString("R", CultureInfo.InvariantCulture) : Convert.ToString(value, CultureInfo.InvariantCulture);
        }
    }

    /// <summary>
    /// An entity whose events carry its interface type.
    /// </summary>
    [DataContract]
    public abstract class Entity<TInterface> : Entity where TInterface : class
    {
        internal override void Publish(IEventAggregator eventAggregator, bool added)
        {
            if (added)
            {
                eventAggregator.GetEvent<ItemAddedEvent<TInterface>>().Publish(this as TInterface);
            }
            else
            {
                eventAggregator.GetEvent<ItemDeletedEvent<TInterface>>().Publish(this as TInterface);
            }
        }
    }

    /// <summary>
    /// An entity with a name that must not be empty.
    /// </summary>
    [DataContract]
    public abstract class NamedEntity<TInterface> : Entity<TInterface>, IHasName where TInterface : class
    {
        [DataMember]
        private string name;

        protected NamedEntity(string name)
        {
            this.name = name ?? string.Empty;
        }

        public string Name
        {
            get { return name; }
            set { SetProperty(ref name, value ?? string.Empty, nameof(Name)); }
        }

        protected override string[] CheckedProperties
        {
            get { return new[] { nameof(Name) }; }
        }

        protected override string Check(string propertyName)
        {
            return propertyName == nameof(Name) && string.IsNullOrWhiteSpace(name) ? "Der Name darf nicht leer sein." : string.Empty;
        }
    }

    /// <summary>
    /// A row owned by a bending; Add puts it into the owner's collection, Remove takes it out.
    /// </summary>
    [DataContract]
    public abstract class RowEntity<TInterface, TOwner> : Entity<TInterface> where TInterface : class where TOwner : Entity
    {
        [DataMember]
        private TOwner owner;

        protected RowEntity(TOwner owner)
        {
            this.owner = owner;
        }

        internal override Entity Owner
        {
            get { return owner; }
        }

        internal override void OnAdded()
        {
            var rows = owner == null ? null : Rows(owner);
            if (rows != null && !rows.Contains(this))
            {
                rows.Add(this);
            }
        }

        /// <summary>
        /// A copy of the row for another owner (deep copy of a bending).
        /// </summary>
        internal TInterface CopyFor(TOwner newOwner)
        {
            var copy = CloneEntity<RowEntity<TInterface, TOwner>>();
            copy.owner = newOwner;
            return copy as TInterface;
        }

        /// <summary>
        /// The owner's collection that holds rows of this kind.
        /// </summary>
        protected abstract IList Rows(TOwner owner);
    }
}
