/*
 * Shows one machine and sheet pairing's bending shortenings as an editable grid and writes the
 * grid back to the repository. CreateShorteningDataTable pivots the Parent's entries into a
 * DataTable: column 0, "Angle", holds each row's angle as display text, each further column is
 * named by a radius as display text, and a cell holds the shortening for that angle and radius.
 * Commands add angle rows or radius columns and keep them sorted, or remove a row or column after
 * a confirmation, while the table's events set IsModified. FlushToRepository parses the grid back
 * into entities. Parent must be set before the table is read, because the table is built lazily
 * from it.
 */
namespace Melradex.Software.Cad.SheetMetal.DataEditor.ModuleWorkspace.ViewModels.Contents
{
   using System;
   using System.Data;
   using System.ComponentModel;
   using System.Linq.Expressions;
   using System.Collections.Generic;
   using System.Linq;
   using System.Windows.Input;
    using Microsoft.Practices.ServiceLocation;
    using Microsoft.Practices.Prism.Commands;
    
    using BaseClasses;
    using Interfaces;
    using Infrastructure.BaseClasses;
    using Infrastructure.Behaviors;
    using Infrastructure.Constants;
    using Infrastructure.MockUps;
    using Infrastructure.Interfaces;
   
   /// <summary>
   /// ViewModel for an editable table of machine bending shortenings. Knows how to save and validate itself.
   /// </summary>
   public class MachineBendingShorteningTableViewModel : ViewModelBase,  IEditableViewModel, INeedsFlushToRepository, ISetError
   {
      #region private fields

      /// <summary>
      /// Null until ShorteningDataTable is first read or Refresh runs. It is swapped for a new
      /// instance when a radius column is added or removed, so holders of the old reference must
      /// re-read the property after its change notification.
      /// </summary>
      private DataTable shorteningDataTable;
      /// <summary>
      /// Held in fields so that every attach and detach on the changing table instances uses the
      /// same delegate objects.
      /// </summary>
      private readonly DataColumnChangeEventHandler shorteningDataTableColumnChangingHandler;
      private readonly DataRowChangeEventHandler shorteningDataTableRowChangedHandler;
      private readonly DataRowChangeEventHandler shorteningDataTableRowDeletedHandler;

      readonly DelegateCommand addShorteningRadiusCommand;
      readonly DelegateCommand addShorteningAngleCommand;
      /// <summary>
      /// Takes the selected grid row as a DataRowView; the radius command below takes the column
      /// header text.
      /// </summary>
      readonly DelegateCommand<DataRowView> removeSelectedShorteningAngleCommand;
      readonly DelegateCommand<string>      removeSelectedShorteningRadiusCommand;
       
      /// <summary>
      /// Stays null in design mode, and then both add commands report that they cannot execute.
      /// </summary>
      private IInteractionRequestProvider requestProvider;

      /// <summary>
      /// Owner of the MachineBendingShortenings collection, which is both the source of the grid
      /// and the target of FlushToRepository.
      /// </summary>
      private IMachineBending parent;

      private bool isModified;

      private bool hasError;

      /// <summary>
      /// Kept in a field so that the ErrorChanged subscription refers to one delegate instance.
      /// </summary>
      private EventHandler<DataErrorsChangedEventArgs> dataErrorChangedHandler;

      #endregion

      #region construction / destruction

      /// <summary>
      /// Default-Konstruktor.
      /// </summary>
      public MachineBendingShorteningTableViewModel()
      {
         // While IsNew is true, FlushToRepository only clears the parent's collection and does not
         // remove the old entries from the repository.
         IsNew                 = true;
         DataErrorInfoBehavior = new DataErrorInfoBehavior();
         // When the behavior's errors change, Error is announced again and HasError mirrors the
         // behavior. Through the HasError setter, an error also marks the view model as modified.
         dataErrorChangedHandler = (sender, args) =>
         {
            OnPropertyChanged(() => Error);
            HasError = DataErrorInfoBehavior.HasError;
            IsModified = IsModified || hasError;
         };
         DataErrorInfoBehavior.ErrorChanged += dataErrorChangedHandler;

         if (!DesignMode.IsInDesignMode)
         {
            requestProvider = ServiceLocator.Current.GetInstance<IInteractionRequestProvider>();
         }

         this.shorteningDataTableColumnChangingHandler = ShorteningDataTable_ColumnChanging;
         this.shorteningDataTableRowChangedHandler     = ShorteningDataTable_RowChanged;
         this.shorteningDataTableRowDeletedHandler     = ShorteningDataTable_RowDeleted;

         this.addShorteningRadiusCommand = new DelegateCommand(
                                                AddShorteningRadiusAction, 
                                                            CanAddShorteningRadiusAction);
         this.addShorteningAngleCommand  = new DelegateCommand(
                                                AddShorteningAngleAction, 
                                                            CanAddShorteningAngleAction);
         this.removeSelectedShorteningAngleCommand = new DelegateCommand<DataRowView> (
                                                RemoveSelectedShorteningAngleAction, 
                                                            CanRemoveSelectedShorteningAngleAction);
         this.removeSelectedShorteningRadiusCommand = new DelegateCommand<string>    (
                                                RemoveSelectedShorteningRadiusAction, 
                                                            CanRemoveSelectedShorteningRadiusAction);

         // Registers the ShorteningDataTable property with the error behavior, which serves Error,
         // the indexer and HasError.
         DataErrorInfoBehavior.Add(() => ShorteningDataTable);
      }
        
      #endregion

      #region public data
        
      /// <summary>
      /// Assigning a different parent disposes the current table, and the next read of
      /// ShorteningDataTable rebuilds it from the new parent. Assigning the same reference does
      /// nothing and sends no notification.
      /// </summary>
      public IMachineBending Parent
      {
         get { return parent; }
         set
         {  
            if (ReferenceEquals(parent, value) == false)
            {
                DisposeShorteningDataTable();
                parent = value;
                OnPropertyChanged(() => Parent);
            }
         }
      }

      /// <summary>
      /// Built on first read, which requires a non-null Parent because CreateShorteningDataTable
      /// walks Parent.MachineBendingShortenings.
      /// </summary>
      public DataTable ShorteningDataTable
      {
         get
         {
             if (shorteningDataTable == null)
             {
                 CreateShorteningDataTable();
             }
             return shorteningDataTable;
         }
      }

      /// <summary>
      /// Empty while there is no parent; otherwise a localized caption filled with the machine name
      /// and the sheet name.
      /// </summary>
      public string Title
      {
          get
          {
              if (Parent != null)
              {
                  return Localization.GetLocalizedMelradexMessage(60650, "Verkürzungswerte für Maschine {0} und Blech {1}", Parent.Machine.Name, Parent.Sheet.Name);
              }
              return String.Empty;
          }
      }

      /// <summary>
      /// Set from outside to say whether the parent's shortenings already exist in the repository.
      /// </summary>
      public bool IsNew { get; set; }

      #endregion

      #region IDataErrorInfo

      public virtual bool IsModified
      {
          get { return isModified; }
          protected set { SetProperty(ref isModified, value); }
      }

      /// <summary>
      /// Setting HasError to true also sets IsModified to true. Setting it to false leaves
      /// IsModified as it was.
      /// </summary>
      public virtual bool HasError
      {
            get { return hasError; }
            private set
            {
                SetProperty(ref hasError, value);
                IsModified = IsModified || hasError;
            }
        }

        public virtual string Error
        {
            get { return DataErrorInfoBehavior.Error; }
        }

        public string this[string propertyName]
        {
            get
            {
                return DataErrorInfoBehavior[propertyName];
            }
        }

        #endregion

        #region protected properties

        /// <summary>
        /// Das IDataErrorInfoBehavior.
        /// </summary>
        protected IDataErrorInfoBehavior DataErrorInfoBehavior { get; private set; }

        #endregion

        #region public commands

        public ICommand AddShorteningRadiusCommand { get { return addShorteningRadiusCommand; } }

        public ICommand AddShorteningAngleCommand { get { return addShorteningAngleCommand; } }

        /// <summary>
        /// Another name for the add-angle command, exposed for bindings that expect a generic add
        /// command.
        /// </summary>
        public ICommand AddCommand { get { return addShorteningAngleCommand; } }

        /// <summary>
        /// Ruft den Command zum Löschen eines ausgewählten Shortenings ab.
        /// </summary>
        public ICommand RemoveSelectedShorteningAngleCommand
        {
            get { return removeSelectedShorteningAngleCommand; }
        }

        /// <summary>
        /// Ruft den Command zum Löschen eines ausgewählten Shortenings ab.
        /// </summary>
        public ICommand RemoveSelectedShorteningRadiusCommand
        {
            get { return removeSelectedShorteningRadiusCommand; }
        }

        #endregion

        #region public methods

        /// <summary>
        /// The table is dropped in every case, but the flags are reset only if a parent was set.
        /// IsModified is cleared first and HasError is then recomputed. Because the HasError setter
        /// ORs into IsModified, an error still present leaves IsModified true. Setting Parent to
        /// null calls DisposeShorteningDataTable again, which does nothing since the table is
        /// already null.
        /// </summary>
        public override void Clear()
        {
            base.Clear();
            DisposeShorteningDataTable();
            if (Parent != null)
            {
                Parent = null;
                IsModified = false;
                HasError   = !string.IsNullOrEmpty(Error);
            }
        }

        public void Refresh()
        {
            // The table is rebuilt from the Parent; without one there is nothing to rebuild.
            if (Parent != null)
            {
                // Same order as in Clear: IsModified is cleared, then an outstanding error sets it
                // back to true through the HasError setter.
                IsModified = false;
                HasError   = !string.IsNullOrEmpty(Error);
                CreateShorteningDataTable();
            }
        }

        #endregion

        #region private methods

        /// <summary>
        /// Erstellt eine neue Instanz von <see cref="ShorteningDataTable"/>.
        /// </summary>
        private void CreateShorteningDataTable()
        {
            // Detaches the handlers from any previous table and disposes it before a fresh one is
            // built.
            DisposeShorteningDataTable();
            shorteningDataTable              = new DataTable();
            // Distinct radii and angles are collected by exact double equality and sorted
            // ascending, so columns run by radius and rows by angle. Example: entries (90°, 1),
            // (90°, 2) and (45°, 1) give radii [1, 2] and angles [45, 90], which makes 2 rows and
            // 3 columns.
            var radii         = new List<double>();
            var angles        = new List<double>();
            foreach (var entry in Parent.MachineBendingShortenings)
            {
               if (radii.Contains(entry.Radius) == false)
               {
                  radii.Add(entry.Radius);
               }

               if (angles.Contains(entry.InclusiveAngle) == false)
               {
                  angles.Add(entry.InclusiveAngle);
               }
            }
            radii.Sort();
            angles.Sort();

            // The label column is named "Angle", and the column-changing handler checks for that
            // name. Sorting and flushing expect the labels at position 0.
            DataColumn column            = new DataColumn("Angle", typeof(string));
            shorteningDataTable.Columns.Add(column);
            foreach (var radius in radii)
            {
               column       = new DataColumn(PhysicalValue.ConvertFromSystemLengthToDisplayValue(radius), typeof(string));
               shorteningDataTable.Columns.Add(column);
            }

            foreach (var angle in angles)
            {
               // Creates one row per angle. Only the label cell is filled here; the radius cells
               // get their values in the next loop.
               DataRow row = shorteningDataTable.NewRow();
               object[] cellValues = new object[radii.Count+1];
               cellValues[0] = PhysicalValue.ConvertFromSystemAngleToDisplayValue(angle);
               row.ItemArray = cellValues;
               shorteningDataTable.Rows.Add(row);
            }

            // Entries with a null Shortening leave their cell empty. The row and column come from
            // IndexOf in the sorted lists, with +1 to skip the Angle column. Example: with the
            // lists above, the entry (90°, 2) goes to row 1, column 2.
            foreach (var entry in Parent.MachineBendingShortenings)
            {
                    if (entry.Shortening != null)
                    {
                        int row = -1, col = -1;

                        row = angles.IndexOf(entry.InclusiveAngle);
                        col = radii.IndexOf(entry.Radius) + 1;

                        shorteningDataTable.Rows[row][col] = PhysicalValue.ConvertFromSystemLengthToDisplayValue(entry.Shortening.Value);
                    }
            }

            // Handlers are attached only after the table is filled, so building it raises no
            // RowChanged and does not set IsModified.
            shorteningDataTable.ColumnChanging += shorteningDataTableColumnChangingHandler;
            shorteningDataTable.RowChanged     += shorteningDataTableRowChangedHandler;
            shorteningDataTable.RowDeleted     += shorteningDataTableRowDeletedHandler;

            OnPropertyChanged(() => ShorteningDataTable);
        }

      /// <summary>
      /// Fuegt einen neuen Biegeradius hinzu, welcher zuvor vom Kunden eingegeben wurde.
      /// </summary>
      /// <param name="newRadius">Der eingegebene neue Biegeradius</param>
      /// <returns>true, wenn der Biegeradius neu ist und eine gleichnamige Spalte in der aktuellen DataTable erstellt wurde; sonst false.</returns>
      private bool TryAddShorteningRadius(double newRadius)
      {
         // Looks for a duplicate by comparing display text with every column caption. Two radii
         // that differ slightly but show the same text count as duplicates.
         var newRadiusString = PhysicalValue.ConvertFromSystemLengthToDisplayValue(newRadius);
         foreach (DataColumn column in shorteningDataTable.Columns)
         {
            string currentColumnName = column.Caption;
            if (newRadiusString.Equals(currentColumnName))
            {
               return false;
            }
         }
         DataColumn newColumn = new DataColumn(newRadiusString, typeof(string));
         shorteningDataTable.Columns.Add(newColumn);
         // Handlers are detached before reordering and copying, because the copy is a new instance
         // that needs them attached again.
         shorteningDataTable.ColumnChanging -= shorteningDataTableColumnChangingHandler;
         shorteningDataTable.RowChanged     -= shorteningDataTableRowChangedHandler;
         shorteningDataTable.RowDeleted     -= shorteningDataTableRowDeletedHandler;
         SortShorteningTableColumns();
         
         DataTable oldDataTable = shorteningDataTable;
         // Copy() yields a new table with the columns in their sorted order. The old instance is
         // disposed, and the notification below announces the new one.
         shorteningDataTable = shorteningDataTable.Copy();
         oldDataTable.Dispose();

         shorteningDataTable.ColumnChanging += shorteningDataTableColumnChangingHandler;
         shorteningDataTable.RowChanged     += shorteningDataTableRowChangedHandler;
         shorteningDataTable.RowDeleted     += shorteningDataTableRowDeletedHandler;

         OnPropertyChanged(() => ShorteningDataTable);
         return true;
      }

      /// <summary>
      /// Fuegt einen neuen Öffnungswinkel hinzu, falls er noch nicht vorhanden ist.
      /// </summary> 
      /// <param name="newAngle">Der eingegebene neue Öffnungswinkel</param>
      /// <returns>true, wenn der Öffnungswinkel neu ist und eine neue Zeile in der aktuellen DataTable erstellt wurde; sonst false.</returns>
      private bool TryAddShorteningAngle(double newAngle)
      {
         // Looks for a duplicate by comparing display text with each row's Angle cell.
         var newAngleString = PhysicalValue.ConvertFromSystemAngleToDisplayValue(newAngle);
         foreach (DataRow row in shorteningDataTable.Rows)
         {
            string currentRowName = row[0] as string;
            if (newAngleString.Equals(currentRowName))
            {
               return false;
            }
         }
         // RowChanged stays detached while the row is added and sorted, so adding an empty angle
         // row does not set IsModified. RowDeleted stays attached because nothing is deleted here.
         shorteningDataTable.ColumnChanging -= shorteningDataTableColumnChangingHandler;
         shorteningDataTable.RowChanged     -= shorteningDataTableRowChangedHandler;

         DataRow  newRow     = shorteningDataTable.NewRow();
         newRow.SetField(0, newAngleString);
         shorteningDataTable.Rows.Add(newRow);
         // The sort rewrites the rows' contents in place, which moves the new angle to its ordered
         // position.
         SortShorteningTableRows();

         shorteningDataTable.ColumnChanging += shorteningDataTableColumnChangingHandler;
         shorteningDataTable.RowChanged     += shorteningDataTableRowChangedHandler;

         OnPropertyChanged(() => ShorteningDataTable);
         return true;
      }

        /// <summary>
        /// A deleted row's state is no longer Unchanged, so a deletion marks the view model as
        /// modified.
        /// </summary>
        private void ShorteningDataTable_RowDeleted(object sender, DataRowChangeEventArgs e)
        {
            if (e.Row.RowState != DataRowState.Unchanged)
            {
                IsModified = true;
            }
        }

        /// <summary>
        /// RowChanged also fires when AcceptChanges commits a row, which returns the row to
        /// Unchanged. This check keeps that case from marking the view model as modified.
        /// </summary>
        private void ShorteningDataTable_RowChanged(object sender, DataRowChangeEventArgs e)
        {
            if (e.Row.RowState != DataRowState.Unchanged)
            {
                IsModified = true;
            }
        }

        private void ShorteningDataTable_ColumnChanging(object sender, DataColumnChangeEventArgs e)
        {
         // A parsable proposal is normalized to display format; the Angle column is parsed and
         // formatted as an angle, every other column as a length. Unparsable text is kept as
         // entered.
         if (PhysicalValue.TryParse<double>((string)e.ProposedValue, e.Column.Caption.Equals("Angle") ? PhysicalUnit.SystemAngleUnit : PhysicalUnit.SystemLengthUnit, out var shortening))
         {
            // The parsed value is compared with its length display text. A proposal that differs
            // from it is replaced with the angle or length display text, depending on the column.
            string displayValue = PhysicalValue.ConvertFromSystemLengthToDisplayValue(shortening);
            if (e.ProposedValue.Equals(displayValue) == false)
            {
               e.ProposedValue = e.Column.Caption.Equals("Angle") ? PhysicalValue.ConvertFromSystemAngleToDisplayValue(shortening) :
                                                                    PhysicalValue.ConvertFromSystemLengthToDisplayValue(shortening);
            }
         }
      }

      /*> Hier wird die DataTable anhand der Winkelbezogenen Zeilen sortiert. Es werden 2 Schritte durchgeführt:
        - Erstellen eines temporären List<> von Zeilen mit ihrem geparsten Winkel (nicht lesbar: 0).
        - Erstellen des neuen RowArrays
      */
      private void SortShorteningTableRows()
      {
         // Rows are keyed by their parsed angle; a row whose angle does not parse counts as 0, and
         // rows with the same key keep their order among themselves.
         List<KeyValuePair<double, object[]>> rowList = new List<KeyValuePair<double, object[]>>();
         double result;
         foreach (DataRow row in shorteningDataTable.Rows)
         {
            if (PhysicalValue.TryParse<double>((string)row[0], PhysicalUnit.SystemAngleUnit, out result) == false)
            {
               result = 0;
            }
            rowList.Add(new KeyValuePair<double, object[]>(result, row.ItemArray));
         }
         
         List<KeyValuePair<double, object[]>> angleList = rowList.OrderBy(pair => pair.Key).ToList();
         // ColumnChanging is detached while the contents are written back, so the stored text is
         // not normalized again. The DataRow objects stay in place; only their ItemArrays move.
         shorteningDataTable.ColumnChanging -= shorteningDataTableColumnChangingHandler;
         for (int i = 0; i < angleList.Count; ++i)
         {
            // Row i receives the contents of the row with the i-th smallest angle. Example: labels
            // 90, 45, 0-unparsable end up in the order unparsable, 45, 90.
            shorteningDataTable.Rows[i].ItemArray = angleList[i].Value;
            
         }
         shorteningDataTable.ColumnChanging += shorteningDataTableColumnChangingHandler;
      }

      private void SortShorteningTableColumns()
        {
            // Keyed by parsed radius, so columns whose caption does not parse, including Angle,
            // are never moved. If two captions parse to the same radius, Dictionary.Add throws
            // ArgumentException.
            Dictionary<double, DataColumn> columnDictionary = new Dictionary<double, DataColumn>();
            for (int i = 1; i < shorteningDataTable.Columns.Count; ++i)
            {
                double value;
                if (PhysicalValue.TryParse(shorteningDataTable.Columns[i].Caption, PhysicalUnit.SystemLengthUnit, out value))
                {
                    columnDictionary.Add(value, shorteningDataTable.Columns[i]);
                }
               
            }

            List<double> radiusList = new List<double>(columnDictionary.Keys);
            radiusList.Sort();
            for (int i = 0; i < radiusList.Count; ++i)
            {
                // Ordinals start at 1 so that Angle stays at 0. Example: captions 3, 1, 2 get
                // ordinals 3, 1, 2, which leaves the columns in the order 1, 2, 3.
                columnDictionary[radiusList[i]].SetOrdinal(i + 1);
            }
        }

        /// <summary>
        /// Needs a selected row and editing enabled.
        /// </summary>
        private bool CanRemoveSelectedShorteningAngleAction(DataRowView row)
        {
            return row != null && IsEditingEnabled;
        }

        private void RemoveSelectedShorteningAngleAction(DataRowView row)
        {
            // A row whose angle label is empty is never deleted. After confirmation, Delete raises
            // RowDeleted, which sets IsModified.
            string displayName = row.Row.ItemArray[0] as string;
         
            if (string.IsNullOrEmpty(displayName) == false)
            {
                if (requestProvider.Confirmation(Localization.GetLocalizedMelradexMessage(60651, "Soll die Zeile mit dem Öffnungswinkel '{0}' wirklich gelöscht werden?", displayName)))
                {
                    row.Delete();
                }
            }
        }

        private bool CanRemoveSelectedShorteningRadiusAction(string columnHeader)
        {
            // Needs a column header and editing enabled.
            return columnHeader != null && IsEditingEnabled;
        }

        private void RemoveSelectedShorteningRadiusAction(string columnHeader)
        {
         if (requestProvider.Confirmation(Localization.GetLocalizedMelradexMessage(60652, "Soll die Spalte mit dem Biegeradius '{0}' wirklich gelöscht werden?", columnHeader)))
         {
            // The column is removed by its name, and the table is then swapped for a copy with the
            // same three handlers.
            shorteningDataTable.Columns.Remove(columnHeader);

            shorteningDataTable.ColumnChanging -= shorteningDataTableColumnChangingHandler;
            shorteningDataTable.RowChanged -= shorteningDataTableRowChangedHandler;
            shorteningDataTable.RowDeleted -= shorteningDataTableRowDeletedHandler;

            shorteningDataTable = shorteningDataTable.Copy();

            shorteningDataTable.ColumnChanging += shorteningDataTableColumnChangingHandler;
            shorteningDataTable.RowChanged += shorteningDataTableRowChangedHandler;
            shorteningDataTable.RowDeleted += shorteningDataTableRowDeletedHandler;

            // Set here because removing a column raises none of the row events that the handlers
            // use to set IsModified.
            IsModified = true;
            OnPropertyChanged(() => ShorteningDataTable);
         }
        }

        #region commands
        /// <summary>
        /// Gibt an, ob ein neuer Biegeradius hinzugefügt werden kann.
        /// </summary>
        private bool CanAddShorteningRadiusAction()
        {
            // Both add commands need the dialog provider and editing enabled. Each action checks
            // this again, so calling Execute directly does nothing when the condition is false.
            return (requestProvider != null && IsEditingEnabled);
        }

        /// <summary>
        /// Fragt einen neuen Biegeradius ab und fügt ihn der Tabelle hinzu.
        /// </summary>
        private void AddShorteningRadiusAction()
        {
            if (CanAddShorteningRadiusAction())
            {
               // Nothing happens when the length dialog returns false. A radius whose display text
               // already exists is only reported in a notification, and the table is left
               // unchanged.
               if (requestProvider.LengthInput(
                  Localization.GetLocalizedMelradexMessage(60653, "Eingabe eines neuen Biegeradius"),
                  Localization.GetLocalizedMelradexMessage(60654, "Bitte geben Sie einen neuen Biegeradius ein."),
                  Localization.GetLocalizedMelradexMessage(60655, "Neuer Biegeradius:"),
                  LengthRange.Any,out var radiusResult))
               {
                  if (TryAddShorteningRadius(radiusResult) == false)
                  {
                     requestProvider.Notification( Localization.GetLocalizedMelradexMessage( 60775, "Der eingegebene Biegeradius '{0}' ist schon vorhanden!", PhysicalValue.ConvertFromSystemLengthToDisplayValue(radiusResult)));
                  }
               }
            }
        }

        private bool CanAddShorteningAngleAction()
        {
            return (requestProvider != null && IsEditingEnabled);
        }

        private void AddShorteningAngleAction()
        {
            if (CanAddShorteningAngleAction())
            {
               // The dialog is limited to positive angles. As with radii, an angle that is already
               // present is reported and not added.
               var angleType = AngleRange.Positive;
               if (requestProvider.AngleInput(
                  Localization.GetLocalizedMelradexMessage(60656, "Eingabe eines neuen Öffnungswinkels"),
                  Localization.GetLocalizedMelradexMessage(60657, "Bitte geben Sie einen neuen Öffnungswinkel ein."),
                  Localization.GetLocalizedMelradexMessage(60658, "Öffnungswinkel:"),
                  angleType, out var newAngle))
               {
                  if (!TryAddShorteningAngle(newAngle))
                  {
                     requestProvider.Notification( Localization.GetLocalizedMelradexMessage(60776, "Der eingegebene Öffnungswinkel '{0}' ist schon vorhanden!", PhysicalValue.ConvertFromSystemAngleToDisplayValue(newAngle)));
                  }
               }
            }
        }

        /// <summary>
        /// Runs the same steps as the handler built in the constructor: it announces Error, mirrors
        /// HasError and ORs any error into IsModified.
        /// </summary>
        private void OnDataErrorChanged(object sender, DataErrorsChangedEventArgs args)
        {
            OnPropertyChanged(() => Error);
            HasError = DataErrorInfoBehavior.HasError;
            IsModified = IsModified || hasError;
        }

        #endregion

      protected override void OnEditEnabledChanged()
      {
         base.OnEditEnabledChanged();
         // All four commands read IsEditingEnabled in their CanExecute.
         addShorteningAngleCommand.RaiseCanExecuteChanged();
         // Each of the four commands checks IsEditingEnabled in its CanExecute.
         addShorteningRadiusCommand.RaiseCanExecuteChanged();
         removeSelectedShorteningAngleCommand.RaiseCanExecuteChanged();
         removeSelectedShorteningRadiusCommand.RaiseCanExecuteChanged();
      }

      /// <summary>
      /// Wird aufgerufen, wenn die Einheiten geändert wurden.
      /// DataTable neu laden.
      /// </summary>
      protected override void OnUnitsChanged()
      {
         base.OnUnitsChanged();
         // Rebuilding the table shows the labels and values in the new units. It also discards
         // unsaved grid edits and resets the flags as described in Refresh.
         Refresh();
      }

        /// <summary>
        /// Löscht die aktuelle Instanz der ShorteningTable und entfernt alle Eventhandler.
        /// </summary>
        private void DisposeShorteningDataTable()
        {
            if (shorteningDataTable != null)
            {
                // Detached before Dispose so that the discarded table keeps no reference back to
                // this view model through its events.
                shorteningDataTable.ColumnChanging -= shorteningDataTableColumnChangingHandler;
                shorteningDataTable.RowChanged     -= shorteningDataTableRowChangedHandler;
                shorteningDataTable.RowDeleted     -= shorteningDataTableRowDeletedHandler;
                shorteningDataTable.Dispose();
                shorteningDataTable = null;
            }
        }
      /// <summary>
      /// Replaces the parent's entries with those in the grid. Each row whose angle parses,
      /// combined with each column whose name parses as a radius and whose cell holds parsable
      /// text, becomes one new entity; empty or unparsable cells produce nothing. Example: row "90"
      /// with column "1" holding "0.5" and column "2" empty yields one entity for angle 90, radius
      /// 1, shortening 0.5.
      /// </summary>
      public void FlushToRepository()
      {
         var shorteningTable = shorteningDataTable;

         // Automatic change detection is off for the bulk removes and adds, and is turned back on
         // after the last add.
         Repository.AutoDetectChangesEnabled = false;
         if (IsNew == false)
         {
            // The removal loop runs over a snapshot array, not over the live collection.
            var entries = new IMachineBendingShortening[Parent.MachineBendingShortenings.Count];
            Parent.MachineBendingShortenings.CopyTo(entries, 0);
            foreach (var entry in entries)
            {
               Repository.Remove(entry);
            }
         }
         // Cleared whether or not the old entries were removed from the repository.
         Parent.MachineBendingShortenings.Clear();
         
         foreach (DataRow row in shorteningTable.Rows)
         {
            double angle = 0.0;
            // The value parsed from column 0 is an angle in system angle units.
            if(PhysicalValue.TryParse<double>((string)row[0], PhysicalUnit.SystemAngleUnit, out angle))
            {
               for (int i = 1; i < row.ItemArray.Length; ++i)
               {
                  DataColumn col = shorteningTable.Columns[i];
                  double radius;
                  if (PhysicalValue.TryParse<double>(col.ColumnName, PhysicalUnit.SystemLengthUnit, out radius))
                  {
                     var cellString = row[col] as string;
                     double value;
                     if (string.IsNullOrEmpty(cellString) == false)
                     {
                        if (PhysicalValue.TryParse(cellString, PhysicalUnit.SystemLengthUnit, out value))
                        {
                           // The arguments passed are the parent, the row angle,
                           // the column radius and the cell value; this order must match
                           // CreateMachineBendingShortening.
                           var shortening = Repository.CreateMachineBendingShortening(Parent, angle, radius, value);
                           Repository.Add(shortening);
                        }
                     }
                  }

               }
            }
         }

         // Only IsModified is reset after the flush; HasError keeps its value.
         Repository.AutoDetectChangesEnabled = true;

         // All changes are saved, reset flags.
         IsModified = false;
      }

      /// <summary>
      /// Forwards to the behavior, whose ErrorChanged event then updates Error, HasError and
      /// IsModified through the constructor's handler.
      /// </summary>
      void ISetError.SetError(string propertyName, string errorMessage)
      {
         ((ISetError)DataErrorInfoBehavior).SetError(propertyName, errorMessage);
      }

      #endregion



   }
}
