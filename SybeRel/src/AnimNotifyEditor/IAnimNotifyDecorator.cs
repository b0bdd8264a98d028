using System.ComponentModel;

namespace JalraRia.SybeRel.AnimNotifyEditor
{
    /// <summary>
    /// A notify as a row of the notify table: the notify it wraps and the row's selection and
    /// highlight state.
    /// </summary>
    public interface IAnimNotifyDecorator : IAnimNotify, INotifyPropertyChanged
    {
        IAnimNotify ActualNotify { get; }
        bool IsSelected { get; set; }
        bool IsHighlighted { get; set; }
    }
}
