/*
 * Keeps an observable list of timestamped log lines that WPF grids bind to; Add marshals each
 * insert onto the UI dispatcher and blocks until it runs.
 */
using System.Collections.ObjectModel;
using System.Windows;

namespace RenbeRex;

public class Logger2
{
    public ObservableCollection<Logger2_Entry> Entries;
    public Logger2()
    {
        Entries = new ObservableCollection<Logger2_Entry>();
    }
    public bool Add(string text)
    {
        Application.Current.Dispatcher.Invoke(() => {
            Entries.Add(new Logger2_Entry
            {
                timestamp = DateTime.Now,
                LogText = text,
            });
        });

        return true;
    }

}
