/*
 * Shows the event, system and comm logs in three grids bound directly to the shared Logger2
 * collections. It keeps two of them scrolled to their newest entry and saves all three as plain
 * text.
 */
using Microsoft.Win32;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;


namespace RenbeRex;

public partial class debug : Window
{
    public debug()
    {
        InitializeComponent();
        
        // The event log fills the bottom grid and the system log the top one.
        dataGridEventLog.ItemsSource = GlobalData.EventLog.Entries;
        dataGridSystemLog.ItemsSource = GlobalData.SystemLog.Entries;
        dataGridCommLog.ItemsSource = GlobalData.CommLog.Entries;
    }
    /// <summary>
    /// Only the system and comm grids are scrolled; the event log grid keeps its position.
    /// </summary>
    private void DataGrid_TargetUpdated(object sender, DataTransferEventArgs e)
    {
        // Scroll to the last item in the system log DataGrid
        if (dataGridSystemLog.Items.Count > 0)
            dataGridSystemLog.ScrollIntoView(dataGridSystemLog.Items.GetItemAt(dataGridSystemLog.Items.Count - 1));

        // Scroll to the last item in the comm log DataGrid
        if (dataGridCommLog.Items.Count > 0)
            dataGridCommLog.ScrollIntoView(dataGridCommLog.Items.GetItemAt(dataGridCommLog.Items.Count - 1));


    }
    private void DownloadLogs(object sender, RoutedEventArgs e)
    {
        SaveFileDialog saveFileDialog = new SaveFileDialog();
        saveFileDialog.Filter = "txt files (*.txt)|*.txt|All files (*.*)|*.*";
        // FilterIndex is 1-based, so 2 preselects All files.
        saveFileDialog.FilterIndex = 2;
        saveFileDialog.FileName = "Logs.txt";

        // Only LogText is written and timestamps are dropped. This runs on the UI thread, where
        // Logger2.Add also performs its inserts, so the lists cannot change during these loops.
        string message = "Event logs: \n";
        foreach (Logger2_Entry log in GlobalData.EventLog.Entries)
        {
            message += log.LogText + "\n";
        }
        message += "\nSystem logs: \n";
        foreach (Logger2_Entry log in GlobalData.SystemLog.Entries)
        {
            message += log.LogText + "\n";
        }
        message += "\nComm logs: \n";   
        foreach (Logger2_Entry log in GlobalData.CommLog.Entries)
        {
            message += log.LogText + "\n";
        }
        
        if(saveFileDialog.ShowDialog()==true)
        {
            // Overwrites any existing file; cancelling the dialog writes nothing.
            System.IO.File.WriteAllText(saveFileDialog.FileName, message);
        }
   
    }
}
