// Stand-in of the in-house framework NinjaGUI: the helpers it puts in the root namespace.
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.Windows;

namespace JalraRia
{
    public abstract class ObservableObject : INotifyPropertyChanged
    {
        public event PropertyChangedEventHandler PropertyChanged;

        protected void OnPropertyChanged(string propertyName)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }
    }

    public static class ErrorUtils
    {
        public static void ReportError(Exception exception)
        {
            ReportError(exception, string.Empty, "UnrealEd", false);
        }

        /// <summary>
        /// Traces the error, and shows it in a message box unless silently is set.
        /// </summary>
        public static void ReportError(Exception exception, string message, string caption, bool silently)
        {
            Trace.TraceError("{0}: {1} {2}", caption, message, exception);
            if (!silently)
            {
                MessageBox.Show((message + "\n\n" + exception).Trim(), caption, MessageBoxButton.OK, MessageBoxImage.Error);
            }
        }
    }

    public static class WebUtils
    {
        public static void OpenWebPageInBrowser(string url)
        {
            Process.Start(url);
        }
    }

    public static class ListExtensions
    {
        /// <summary>
        /// Adds each item that the list does not hold yet.
        /// </summary>
        public static void AddUnique<T>(this List<T> list, IEnumerable<T> items)
        {
            foreach (T item in items)
            {
                if (!list.Contains(item))
                {
                    list.Add(item);
                }
            }
        }
    }
}
