/*
 * Extends RadGridView to remember each column's width and sort direction per layout name. The data
 * is kept in a plain text file under the common application data folder, in a Layout subfolder
 * named after the running assembly. On Loaded the file, if present, is read and applied, and the
 * current column state is captured in themeString. Sort and width changes rebuild themeString and
 * mark the layout as changed, while reordering only marks it. On Unloaded the text is written back
 * only when something changed, replacing the old file.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Text;
using System.Windows;
using Telerik.Windows.Controls;
using Telerik.Windows.Controls.GridView;
using Telerik.Windows.Data;
using Telerik.Windows.Persistence;
using System.Security.Cryptography;
using System.Reflection;

namespace Forooshgah.CustomControl
{
    public sealed class CustomGridView : RadGridView
    {
        /// <summary>
        /// File name of the saved layout; grids given the same name share one file.
        /// </summary>
        public static readonly DependencyProperty LayoutNameProperty =
            DependencyProperty.RegisterAttached("LayoutName", typeof(string), typeof(CustomGridView));

        public static void SetLayoutName(DependencyObject element, string value)
        {
            element.SetValue(LayoutNameProperty, value);
        }

        public static string GetLayoutName(DependencyObject element)
        {
            return (string)element.GetValue(LayoutNameProperty);
        }

        /// <summary>
        /// Set only by user sort, resize or reorder events; it gates the write in Unloaded.
        /// </summary>
        private bool schemaChanged = false;
        /// <summary>
        /// Empty until Loaded builds it from LayoutName.
        /// </summary>
        string layoutFilePath = "";
        string aesKey = "YOUR_AES_KEY";
        /// <summary>
        /// Serialized layout, one line per column in the form index/header/width/sortState.
        /// </summary>
        string themeString = "";


        public CustomGridView()
        {
            this.ColumnWidthChanged += new EventHandler<ColumnWidthChangedEventArgs>(CustomGridView_ColumnWidthChanged);
            this.ColumnReordered += new EventHandler<GridViewColumnEventArgs>(CustomGridView_ColumnReordered);
            this.Sorted += new EventHandler<GridViewSortedEventArgs>(CustomGridView_Sorted);
            this.Loaded += new RoutedEventHandler(CustomGridView_Loaded);
            this.Unloaded += new RoutedEventHandler(CustomGridView_Unloaded);
            this.DataLoaded += new EventHandler<EventArgs>(CustomGridView_DataLoaded);
        }

        private void CustomGridView_DataLoaded(object sender, EventArgs e)
        {
            var vcollectionView = this.ItemsSource as VirtualQueryableCollectionView;

        }

        private void CustomGridView_Sorted(object sender, GridViewSortedEventArgs e)
        {
            this.schemaChanged = true;
            SaveTheme(e.Column);
        }

        private void CustomGridView_ColumnReordered(object sender, GridViewColumnEventArgs e)
        {
            // Reordering only marks the layout as changed; themeString is not rebuilt here.
            schemaChanged = true;
        }

        private void CustomGridView_ColumnWidthChanged(object sender, ColumnWidthChangedEventArgs e)
        {
            schemaChanged = true;
            SaveTheme(e.Column);
        }

        private void SaveTheme(GridViewColumn col)
        {
            themeString = "";
            for (int i = 0; i < this.Columns.Count; i++)
            {
                if (col.Header == this.Columns[i].Header && col.DisplayIndex == this.Columns[i].DisplayIndex)
                {
                    themeString += i.ToString() + "/" + col.Header + "/" + (col.Width.ToString() + "/" + ((int)(col.SortingState))) + Environment.NewLine;
                }
                else
                {
                    themeString += i.ToString() + "/" + this.Columns[i].Header + "/" + (this.Columns[i].Width.ToString() + "/" + ((int)(this.Columns[i].SortingState))) + Environment.NewLine;
                }

            }
        }
        private void CustomGridView_Unloaded(object sender, RoutedEventArgs e)
        {

            if (!schemaChanged)
                return;

            PersistenceManager persistencyManager = new PersistenceManager();

            //************ انتخاب مسیر فایل برای ذخیره اطلاعات ******************************
            if (!Directory.Exists(Path.GetDirectoryName(layoutFilePath)))
                Directory.CreateDirectory(Path.GetDirectoryName(layoutFilePath));

            // The old file is deleted first because OpenOrCreate does not truncate, so a shorter
            // new text would otherwise keep the tail of the previous one.
            if (File.Exists(layoutFilePath))
                File.Delete(layoutFilePath);
            //****************** پایان انتخاب مسیر فایل برای ذخیره اطلاعات*******************

            FileStream fs = new FileStream(layoutFilePath, FileMode.OpenOrCreate);
            // ********* تبدیل مقدار ذخیره شده به استریم برای ذخیره در فایل *******************
            MemoryStream s = new MemoryStream(System.Text.UTF8Encoding.UTF8.GetBytes(themeString));
            s.Seek(0, SeekOrigin.Begin);
            s.CopyTo(fs);
            s.Close();
            s.Dispose();
            fs.Close();
            fs.Dispose();

        }

        private void CustomGridView_Loaded(object sender, RoutedEventArgs e)
        {
            try
            {
                string layoutName = GetLayoutName(this);

                // The path is CommonApplicationData, then the executing assembly's name, then
                // Layout, then the layout name. A missing file leaves the grid's defaults
                // untouched.
                layoutFilePath = Path.Combine(
        Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData),
        Assembly.GetExecutingAssembly().GetName().Name,
        "Layout", layoutName);
                if (!File.Exists(layoutFilePath))
                {
                    return;
                }

                FileStream fsForRead = new FileStream(layoutFilePath, FileMode.Open);
                fsForRead.Seek(0, SeekOrigin.Begin);
                MemoryStream s = new MemoryStream();
                fsForRead.CopyTo(s);
                fsForRead.Close();
                fsForRead.Dispose();
                s.Seek(0, SeekOrigin.Begin);
                string tmpTheme = System.Text.UTF8Encoding.UTF8.GetString(s.ToArray());
                s.Close();
                s.Dispose();
                // Blank lines are dropped, and each remaining line is split on '/', so field
                // positions assume headers contain no '/'.
                var themes = tmpTheme.Split(new string[] { Environment.NewLine }, StringSplitOptions.RemoveEmptyEntries);
                foreach (var item in themes)
                {
                    var themeDetails = item.Split('/');
                    for (int i = 0; i < this.Columns.Count; i++)
                    {
                        // Columns are matched by header text, not by the saved index, so saved
                        // lines for renamed or removed columns are ignored.
                        if (string.Compare(themeDetails[1], this.Columns[i].Header.ToString()) == 0)
                        {
                            decimal width;
                            // Only the part before the first '.' is parsed, so 120.5 restores as
                            // 120. Text that does not parse leaves the width unchanged.
                            if (decimal.TryParse(themeDetails[2].ToString().Split('.')[0], out width))
                                this.Columns[i].Width = (double)width;
                            // A saved state of 0 adds an ascending sort and 1 a descending sort on
                            // the column's bound member; any other value adds none. A column that
                            // is not a bound column fails the cast and sends control to the catch
                            // block.
                            if (int.Parse(themeDetails[3]) == 0)
                            {
                                SortDescriptor SortDescriptorWithAnotherContext0 = new SortDescriptor();
                                SortDescriptorWithAnotherContext0.SortDirection = ListSortDirection.Ascending;
                                SortDescriptorWithAnotherContext0.Member = ((GridViewBoundColumnBase)this.Columns[i]).DataMemberBinding.Path.Path;
                                this.SortDescriptors.Add(SortDescriptorWithAnotherContext0);
                            }
                            else if (int.Parse(themeDetails[3]) == 1)
                            {
                                SortDescriptor SortDescriptorWithAnotherContext0 = new SortDescriptor();
                                SortDescriptorWithAnotherContext0.SortDirection = ListSortDirection.Descending;
                                SortDescriptorWithAnotherContext0.Member = ((GridViewBoundColumnBase)this.Columns[i]).DataMemberBinding.Path.Path;
                                this.SortDescriptors.Add(SortDescriptorWithAnotherContext0);
                            }
                        }

                    }
                }
                // Rebind reloads the data after widths and sorts are restored.
                this.Rebind();
                // Captures the restored state so Unloaded has text to write even if columns are
                // only reordered.
                for (int i = 0; i < this.Columns.Count; i++)
                {
                    themeString += i.ToString() + "/" + this.Columns[i].Header + "/" + (this.Columns[i].Width.ToString() + "/" + ((int)(this.Columns[i].SortingState))) + Environment.NewLine;
                }

            }
            catch (Exception ex)
            {
                // The error is logged without showing the exception window, and the flag is
                // restored afterwards.
                Commons.Foundation.ExceptionHandler.ShowExceptionWindow = false;
                Commons.Foundation.ExceptionHandler.Handle(ex);
                Commons.Foundation.ExceptionHandler.ShowExceptionWindow = true;
                // The unreadable file is renamed with a MM_dd_yyyy_HH_mm_ss suffix, so the next
                // Loaded finds no file and starts from defaults.
                if (File.Exists(layoutFilePath))
                {
                    FileInfo fi = new FileInfo(layoutFilePath);
                    fi.MoveTo(layoutFilePath + "_" + System.DateTime.Now.ToString("MM_dd_yyyy_HH_mm_ss"));
                }
            }

        }

    }
}
