/*
 * Re-runs row validation across the sections grid after a committed row edit or a section button
 * click. It then asks an ISectionsViewModel DataContext to refresh its section command states.
 * Both triggers queue the same work on the dispatcher, and a flag ignores new triggers while the
 * row loop runs.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Threading;
using RalsaLio.ViewModels;

namespace RalsaLio.Views;
/// <summary>
/// Interaction logic for PhysicalSections.xaml
/// </summary>
public partial class PhysicalSections : UserControl
{
    private bool isRevalidatingAllRows;

    public PhysicalSections()
    {
        InitializeComponent();
        // If the grid is not found, committed edits trigger nothing, and only the button click
        // starts revalidation.
        var dataGrid = FindName("PhysicalSectionsDataGrid") as DataGrid;
        if (dataGrid != null)
        {
            dataGrid.RowEditEnding += PhysicalSectionsDataGrid_RowEditEnding;
        }
    }

    private void PhysicalSectionsDataGrid_RowEditEnding(object? sender, DataGridRowEditEndingEventArgs e)
    {
        // Cancelled edits are ignored because the grid's values are unchanged.
        if (isRevalidatingAllRows || e.EditAction != DataGridEditAction.Commit)
        {
            return;
        }

        RevalidateAllRowsAsync(sender as DataGrid);
    }

    private void SectionMutationButton_Click(object sender, RoutedEventArgs e)
    {
        if (isRevalidatingAllRows)
        {
            return;
        }

        RevalidateAllRowsAsync(FindName("PhysicalSectionsDataGrid") as DataGrid);
    }

    private void RevalidateAllRowsAsync(DataGrid? dataGrid)
    {
        // RowEditEnding fires before the commit finishes. Queuing this work at Background priority
        // runs it only after the handler returns and higher-priority work is done.
        Dispatcher.BeginInvoke(DispatcherPriority.Background, () =>
        {
            ValidateAllRows(dataGrid);
            RefreshSectionCommandStates();
        });
    }

    private void RefreshSectionCommandStates()
    {
        if (DataContext is not ISectionsViewModel viewModel)
        {
            return;
        }

        viewModel.RefreshSectionCommandStates();
    }

    private void ValidateAllRows(DataGrid? dataGrid)
    {
        if (dataGrid == null)
        {
            return;
        }

        isRevalidatingAllRows = true;

        try
        {
            foreach (var item in dataGrid.Items)
            {
                // ContainerFromItem returns null for rows that have no generated container, for
                // example virtualized rows, so those rows are skipped.
                var container = (DataGridRow?)dataGrid.ItemContainerGenerator.ContainerFromItem(item);
                container?.BindingGroup?.ValidateWithoutUpdate();
            }
        }
        finally
        {
            isRevalidatingAllRows = false;
        }
    }
}
