/*
 * Read-only content that shows a report given as a collection of text rows. The constructor copies
 * the rows into a private list. ReportList exposes that list, and ReportText joins its rows with
 * line breaks for display. Refresh raises change notifications for ReportList and Title, and Clear
 * empties the list in place. ImportReportContentViewModel reuses all of this and only overrides
 * ViewModelType, which returns the runtime type in both classes.
 */
namespace Melradex.Software.Cad.SheetMetal.DataEditor.ModuleWorkspace.ViewModels.Contents
{
    using System;
    using System.Collections.Generic;
    using Interfaces;

    public class ReportContentViewModel : BaseClasses.ViewModelBase, IContentViewModel
    {
        // --- Field(s) ---
        private string title = "";
        /// <summary>
        /// Starts as an empty list, so a null report passed to the constructor leaves an empty
        /// report rather than a null field.
        /// </summary>
        private List<string> report = new List<string>();

        // --- Constructor(s) ---
        public ReportContentViewModel(string title, ICollection<string> report)
        {
            this.title = title;

            // Copies the rows into a new list, so later changes to the caller's collection do not
            // reach this report.
            if (report != null)
                this.report = new List<string>(report);
        }

        // --- Property(es) ---
        public string Title
        {
            get { return title; }
        }

        public bool HasContent
        {
            get { return true; }
        }

        public bool IsReadOnlyContent
        {
            get { return true; }
        }

        public ICollection<string> ReportList
        {
            // Returns the internal list itself, so changes made through it alter the report and
            // what ReportText produces.
            get { return report; }
        }

        public string ReportText
        {
            get
            {
                string reportText = null;

                foreach (string row in ReportList)
                {
                    // Puts a line break only between rows, not before the first; rows "a","b" give
                    // "a" + NewLine + "b", and an empty first row still gets its line.
                    if (reportText == null)
                        reportText += row;
                    else
                        reportText += Environment.NewLine + row;
                }

                // With no rows the loop never runs and reportText stays null, so the result is ""
                // rather than null.
                return reportText ?? "";
            }
        }

        public bool IsModified
        {
            get { return false; }
        }

        public bool HasError
        {
            get { return false; }
        }

        public string Error
        {
            get { return string.Empty; }
        }

        public string this[string propertyName]
        {
            get { return string.Empty; }
        }

        /// <summary>
        /// GetType() gives the runtime type, so a subclass already reports its own type here.
        /// </summary>
        public virtual Type ViewModelType
        {
            get { return this.GetType(); }
        }

        // --- Method(s) ---
        public void Refresh()
        {
            OnPropertyChanged(() => ReportList);
            OnPropertyChanged(() => Title);
        }

        // --- Method(s) ---
        public override void Clear()
        {
            base.Clear();

            // Empties the existing list instead of replacing it, so ReportList keeps returning the
            // same instance.
            report.Clear();
        }
    }

    public class ImportReportContentViewModel : ReportContentViewModel
    {
        // --- Constructor(s) ---
        public ImportReportContentViewModel(string title, ICollection<string> report)
            : base(title, report)
        {
        }

        // --- Property(es) ---
        public override Type ViewModelType
        {
            get { return this.GetType(); }
        }
    }
}
