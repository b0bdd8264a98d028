/*
 * Presents one primitive component as a bindable row, with a selection flag that raises change
 * notifications and a command that forwards to the component's SelectInUnreal.
 */
using System.ComponentModel;
using JalraRia.NinjaGUI.Commands;
using JalraRia.SybeRel.MassiveLods.Model;

namespace JalraRia.SybeRel.MassiveLods.ViewModel
{
  public class RowViewModel : INotifyPropertyChanged
  {
    IPrimitiveComponent PrimitiveComponent { get; set; }
    private bool isSelected;
    public RowViewModel(IPrimitiveComponent primitiveComponent)
    {
      PrimitiveComponent = primitiveComponent;
      SelectInUnrealCommand = new RelayCommand(SelectInUnreal);
    }

    public bool IsSelected
    {
      get { return isSelected; }
      set
      {
        isSelected = value;
        NotifyPropertyChanged("IsSelected");
      }
    }

    internal virtual void Refresh()
    {
      // A null property name tells bindings that all properties changed, so every bound value is
      // re-read.
      NotifyPropertyChanged(null);
    }

    public System.Windows.Input.ICommand SelectInUnrealCommand { get; private set; }
    private void SelectInUnreal()
    {
      PrimitiveComponent.SelectInUnreal();
    }

    public event PropertyChangedEventHandler PropertyChanged;
    protected void NotifyPropertyChanged(string propertyName)
    {
      // Copying the handler to a local keeps the null check and the call on the same delegate if
      // subscribers detach in between.
      PropertyChangedEventHandler handler = PropertyChanged;
      if (handler != null)
      {
        handler(this, new PropertyChangedEventArgs(propertyName));
      }
    }
  }
}
