/*
 * Holds application-wide shared state and the types it uses for data binding. Logger2_Entry is a
 * log line whose timestamp and text raise PropertyChanged only on a real change.
 * MyObservableCollection hands its private lock to WPF collection synchronization, so bound views
 * read under the same lock its mutating methods take. GlobalData exposes static loggers, a timer
 * map keyed by IP address, and a TCP send queue filled through TCPSendQueueAdd.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Net;
using System.Runtime.CompilerServices;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Threading;

namespace RenbeRex
{
    public class Logger2_Entry : INotifyPropertyChanged
    {

        private DateTime _timestamp;
        private string _LogText;

        public event PropertyChangedEventHandler PropertyChanged;

        // Notifies bindings that a property has changed
        private void NotifyPropertyChanged([CallerMemberName] String propertyName = "")
        {
            // The null-conditional invoke skips raising when nothing has subscribed.
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }

        public DateTime timestamp
        {
            get { return _timestamp; }
            set
            {
                // Comparing first means assigning the current value raises no event.
                if (value != _timestamp)
                {
                    _timestamp = value;
                    NotifyPropertyChanged("timestamp");
                }
            }
        }
        public string LogText
        {
            get { return _LogText; }
            set
            {
                if (value != _LogText)
                {
                    _LogText = value;
                    NotifyPropertyChanged("LogText");
                }
            }
        }
    }

    public class MyObservableCollection<T> : ObservableCollection<T>
    {
        private object _lock = new object();

        public MyObservableCollection()
        {
            // WPF takes this lock when reading the collection for a bound view, so it must be the
            // same object every member below locks on.
            BindingOperations.EnableCollectionSynchronization(this, _lock);
        }

        /// <summary>
        /// These members use new rather than override, so the lock is taken only when called
        /// through a MyObservableCollection reference; a call through ObservableCollection&lt;T&gt;
        /// or Collection&lt;T&gt; goes straight to the base without locking.
        /// </summary>
        public new void Add(T item)
        {
            lock (_lock)
            {
                base.Add(item);
            }
        }

        public new void Clear()
        {
            lock (_lock)
            {
                base.Clear();
            }
        }

        public new void CopyTo(T[] array, int arrayIndex)
        {
            lock (_lock)
            {
                base.CopyTo(array, arrayIndex);
            }
        }

        public new void Insert(int index, T item)
        {
            lock (_lock)
            {
                base.Insert(index, item);
            }
        }

        public new void InsertItem(int index, T item)
        {
            lock (_lock)
            {
                base.InsertItem(index, item);
            }
        }

        public new void Remove(T item)
        {
            lock (_lock)
            {
                base.Remove(item);
            }
        }

        public new void RemoveAt(int index)
        {
            lock (_lock)
            {
                base.RemoveAt(index);
            }
        }

        public new void RemoveItem(int index)
        {
            lock (_lock)
            {
                base.RemoveItem(index);
            }
        }

        public new void SetItem(int index, T item)
        {
            lock (_lock)
            {
                base.SetItem(index, item);
            }
        }
    }


    public static class GlobalData
    {

        public static void TCPSendQueueAdd(string ip, string input)
        {
            // Uses the locking Add because TCPSendQueue is declared as MyObservableCollection.
            TCPSendQueue.Add(new InputQueueClass() { ip = ip, input = input });
        }

        public static ItemsControl itemsControl;
        public static Dictionary<IPAddress, DispatcherTimer> items = new Dictionary<IPAddress, DispatcherTimer>();
        public static Active_modules_class Active_modules = new Active_modules_class();
        /// <summary>
        /// Three separate Logger2 instances, each created once when GlobalData is initialized and
        /// shared by all callers.
        /// </summary>
        public static Logger2 EventLog = new Logger2();
        public static Logger2 SystemLog = new Logger2();
        public static Logger2 CommLog = new Logger2();
        public static int DoubleClickedIndex = 0;
        public static MyObservableCollection<InputQueueClass> TCPSendQueue = new MyObservableCollection<InputQueueClass>();
    }
}
