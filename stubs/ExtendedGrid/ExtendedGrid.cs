// Stands in for the ExtendedGrid control library, which no registry serves. It holds only the
// members that WpfApplication1 uses and hands the grid's work on to WPF's own DataGrid.
namespace ExtendedGrid.ExtendedGridControl {
    using System;
    using System.Windows.Controls;

    public class ExtendedDataGrid : DataGrid {
        // While true, each row that loads shows its number, counted from 1, in its header.
        public bool ShowRowNumber { get; set; }

        public new event EventHandler<ExtendedGrid.Microsoft.Windows.Controls.DataGridAutoGeneratingColumnEventArgs> AutoGeneratingColumn;

        protected override void OnLoadingRow(DataGridRowEventArgs e) {
            base.OnLoadingRow(e);
            e.Row.Header = ShowRowNumber ? (object)(e.Row.GetIndex() + 1) : null;
        }

        protected override void OnAutoGeneratingColumn(System.Windows.Controls.DataGridAutoGeneratingColumnEventArgs e) {
            base.OnAutoGeneratingColumn(e);
            var args = new ExtendedGrid.Microsoft.Windows.Controls.DataGridAutoGeneratingColumnEventArgs(e.PropertyName, e.PropertyType, e.Column) { Cancel = e.Cancel };
            AutoGeneratingColumn?.Invoke(this, args);
            e.Column = args.Column;
            e.Cancel = args.Cancel;
        }
    }
}

namespace ExtendedGrid.Microsoft.Windows.Controls {
    using System;

    public class DataGridAutoGeneratingColumnEventArgs : System.Windows.Controls.DataGridAutoGeneratingColumnEventArgs {
        public DataGridAutoGeneratingColumnEventArgs(string propertyName, Type propertyType, System.Windows.Controls.DataGridColumn column)
            : base(propertyName, propertyType, column) {
        }
    }

    public class DataGridTemplateColumn : System.Windows.Controls.DataGridTemplateColumn {
    }
}
