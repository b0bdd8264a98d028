using System.ComponentModel;

namespace JalraRia.SybeRel.AnimNotifyEditor
{
    /// <summary>
    /// A named property of a notify, read and written as a string; PropertyChanged tells of a new
    /// StringValue.
    /// </summary>
    public interface IObjectProperty : INotifyPropertyChanged
    {
        string StringValue { get; set; }
    }
}
