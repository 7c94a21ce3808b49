/*
 * Loads the rawdata element of sample.xml into a DataSet and shows its first table, read-only and
 * with row numbers, in the dtable grid. While the grid generates its columns, each column whose
 * name contains "photo" or "image" is replaced by a template column moved to the front.
 * DataTemplateSelectorBase gives the cells of that column the window's "DataImage" template.
 * Base64ImageConverter turns a row's base64 picture text, or a bare base64 string, into a
 * BitmapImage, and uses a placeholder when the row's picture cell is empty. The selector and the
 * converter find the picture column through the same PhotoColumn rule.
 */
namespace WpfApplication1 {
    using System;
    using System.IO;
    using System.Linq;
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Controls.Primitives;
    using System.Windows.Data;
    using System.Windows.Media;
    using System.Windows.Media.Imaging;
    using System.Xml;
    using System.Data;    
    
    
    public partial class MainWindow : Window {
        
        public MainWindow() {
            InitializeComponent();
        }

        private void Window_Loaded(object sender, RoutedEventArgs e) {
            XmlDocument xmlDoc = new XmlDocument();
            // With no resolver, external references in the document, such as DTDs or entities, are
            // not fetched while it loads.
            xmlDoc.XmlResolver = null;
            xmlDoc.Load("sample.xml");
            // The query is relative to the document node, so it matches only a root element named
            // rawdata.
            XmlNode rawdataNode = xmlDoc.SelectSingleNode("rawdata");
            string resultstr = rawdataNode.OuterXml;
            try
            {
                using (StringReader sr = new StringReader(resultstr))
                {
                    using (XmlTextReader reader = new XmlTextReader(sr))
                    {
                        DataSet ds = new DataSet();
                        // ReadXml infers the schema, so each repeated child element of rawdata
                        // becomes a row of a table and that element's children become its columns.
                        ds.ReadXml(reader);
                        DataTable dt = ds.Tables[0];
                        // The same grid setup runs either directly or through the grid's
                        // dispatcher, so the grid is only touched on the thread that owns it.
                        if (!dtable.Dispatcher.CheckAccess())
                        {
                            dtable.Dispatcher.Invoke(System.Windows.Threading.DispatcherPriority.Background, (Action)(() =>
                            {
                                dtable.IsManipulationEnabled = false;
                                dtable.IsReadOnly = true;
                                dtable.ShowRowNumber = true;
                                // Clearing the old columns before setting ItemsSource lets the
                                // grid generate fresh columns from the new table, raising
                                // dtable_AutoGeneratingColumn for each one.
                                dtable.Columns.Clear();
                                dtable.RowHeight = Double.NaN;
                                dtable.ItemsSource = dt.DefaultView;
                            }));
                        }
                        else
                        {
                            dtable.IsManipulationEnabled = false;
                            dtable.IsReadOnly = true;
                            dtable.ShowRowNumber = true;
                            dtable.Columns.Clear();
                            dtable.RowHeight = Double.NaN;
                            dtable.ItemsSource = dt.DefaultView;
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                // A failure while parsing the text into a table or setting up the grid is shown in
                // an error box titled with the window title, instead of being passed on.
                MessageBox.Show(ex.Message, Title, MessageBoxButton.OK, MessageBoxImage.Error);
            }
        }

        private void dtable_AutoGeneratingColumn(object sender, ExtendedGrid.Microsoft.Windows.Controls.DataGridAutoGeneratingColumnEventArgs e)
        {
            // Lowering the name makes the match case-insensitive, so "UserImage" becomes
            // "userimage" and gets a picture column.
            if (e.PropertyName.ToLower().Contains("photo") || e.PropertyName.ToLower().Contains("image"))
            {
                ExtendedGrid.Microsoft.Windows.Controls.DataGridTemplateColumn c = new ExtendedGrid.Microsoft.Windows.Controls.DataGridTemplateColumn() { Header = e.PropertyName, CanUserReorder = false, Width = 70, CanUserSort = false };
                c.CanUserReorder = true;
                c.CanUserResize = true;
                // The template column has no binding of its own, so the selector picks each cell's
                // template from its row.
                c.CellTemplateSelector = new DataTemplateSelectorBase();
                e.Column = c;
                // DisplayIndex 0 moves the picture column to the front of the grid.
                e.Column.DisplayIndex = 0;
                // Setting Cancel drops a matched column entirely when its type is bool, so it gets
                // no picture column.
                if (e.PropertyType == typeof(bool)) //Handle the Situation where both an Image, and a Boolean exist
                    e.Cancel = true;                        
            }
        }
    }    
    internal class DataTemplateSelectorBase : DataTemplateSelector
    {
        protected MainWindow GetMainWindow(DependencyObject inContainer)
        {
            // Climbs the visual tree from the cell container one parent per pass until it reaches
            // the MainWindow whose resources hold the template.
            DependencyObject d = inContainer;
            while (true)
            {
                DependencyObject parent = VisualTreeHelper.GetParent(d);
                if (d is MainWindow)
                {
                    return d as MainWindow;
                }
                d = parent;
            }
        }

        /// <summary>
        /// Items that are not a DataRowView keep the default template because the method returns
        /// null for them.
        /// </summary>
        public override DataTemplate SelectTemplate(object item, System.Windows.DependencyObject container)
        {
            DataRowView rowView = item as DataRowView;
            if (rowView != null)
            {                
                // The image template is chosen only when the table has a picture column.
                // Returning null leaves the cell with its default template.
                if (Base64ImageConverter.PhotoColumn(rowView.DataView.Table) != null)
                {
                    MainWindow parent = GetMainWindow(container);
                    return (DataTemplate)parent.FindResource("DataImage");
                }                 
            }
            return null;
        }
    }    
    
    internal class Base64ImageConverter : IValueConverter
    {
        // The column that pictures are read from: "photo" when the table has one, else the first
        // column whose name contains "photo" or "image", as dtable_AutoGeneratingColumn matches.
        internal static string PhotoColumn(DataTable table)
        {
            if (table.Columns.Contains("photo"))
                return "photo";
            // For example, with columns name, UserImage and photoCaption there is no "photo"
            // column, so the scan returns "UserImage", the first match in column order. With no
            // match at all it returns null.
            return table.Columns.Cast<DataColumn>().Select(col => col.ColumnName).FirstOrDefault(name => name.ToLower().Contains("photo") || name.ToLower().Contains("image"));
        }

        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            BitmapImage b = new BitmapImage();
            // A DataRowView means the binding passed the whole row, so the picture column is
            // looked up. Any other value is treated as base64 text directly.
            if (value is DataRowView)
            {
                DataRowView rowView = value as DataRowView;
                if (rowView != null)
                {
                    string photo = PhotoColumn(rowView.DataView.Table);
                    if (photo != null)
                    {
                        // A null cell from ReadXml is DBNull, and an empty element is "": both get
                        // the placeholder instead of a decode attempt.
                        if (rowView[photo] != DBNull.Value && (string)rowView[photo] != "")
                        {
                            string base64 = (string)rowView[photo];
                            b.BeginInit();
                            // The decoded bytes are read from a MemoryStream between BeginInit and
                            // EndInit. Text that is not valid base64 makes FromBase64String throw
                            // a FormatException.
                            b.StreamSource = new MemoryStream(System.Convert.FromBase64String(base64));
                            b.EndInit();
                        }
                        else
                        {
                            // The placeholder is loaded from the application's own resources
                            // through a pack URI.
                            b = new BitmapImage(new Uri(@"pack://application:,,,/nophoto.gif"));
                        }
                    }
                }
            }
            else
            {
                string base64 = value as string;
                if (base64 == null)
                {
                    // A null or non-string value gives no image at all.
                    return null;
                }
                b.BeginInit();
                b.StreamSource = new MemoryStream(System.Convert.FromBase64String(base64));
                b.EndInit();
            }
            return b;
        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            // Conversion runs one way only, and the grid is set read-only, so nothing is written
            // back.
            throw new NotSupportedException();
        }
    }

}
