// Stand-in for the maker's UI library: the base of bindable objects.
using System.ComponentModel;
using System.Runtime.CompilerServices;

namespace MelsaRa.Shared.Lib.UI.MVVM;

public class ObservableObject : INotifyPropertyChanged
{
    public event PropertyChangedEventHandler? PropertyChanged;

    public void RaisePropertyChanged([CallerMemberName] string? propertyName = null) =>
        PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
}
