/*
 * Sets up the page's data grid once the page has loaded. The grid is handed to DataGridExtender
 * for Employee rows, together with the "Index" property name and a callback for changed entities,
 * and is then filled with sample employees.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Windows;
using System.Windows.Controls;

using Mirovik.Pelvodex.Excelbehavior;

namespace TestBatchInput
{
    public partial class MainPage : UserControl
    {
        public MainPage()
        {
            InitializeComponent();
            this.Loaded += this.MainPage_Loaded;

        }


        private void MainPage_Loaded(object sender, RoutedEventArgs e)
        {
            DataGridExtender.UseExtender<Employee>(dataGrid,
                "Index", true,
                (s, eventArg) =>
                {
                    // The as cast yields null when ChangedEntities is not an IList<Employee>.
                    var changedEntities = eventArg.ChangedEntities as IList<Employee>;

                }, true, true, true, null);

            //test data.
            var employees = new ObservableCollection<Employee>
                                    {
                                        new Employee{Name="Zhang San"},
                                        new Employee{Name="Li Si"},
                                        new Employee{Name="www.site.example"}
                                    };

            // Assigned after the extender is set up on the grid, and every sample keeps the
            // default Index of 0.
            dataGrid.ItemsSource = employees;

        }


    }
}
