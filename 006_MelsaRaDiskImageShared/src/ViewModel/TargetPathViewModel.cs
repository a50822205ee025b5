using MelsaRa.DiskImage.Shared.Logic.Info;
using MelsaRa.Shared.Lib.UI.MVVM;

namespace MelsaRa.DiskImage.Shared.ViewModel
{
    /// <summary>
    /// One target folder of the settings with its place in the list.
    /// </summary>
    public class TargetPathViewModel : ObservableObject
    {
        int _Index;

        public TargetPathViewModel(TargetPath targetPath, int index)
        {
            TargetPath = targetPath;
            Index = index;
        }

        public TargetPath TargetPath { get; private set; }

        public int Index
        {
            get => _Index;
            set
            {
                if (value != _Index)
                {
                    _Index = value;
                    RaisePropertyChanged(nameof(Index));
                }
            }
        }

        /// <summary>
        /// A new path makes a new target, so its drive facts are read again.
        /// </summary>
        public string Path
        {
            get => TargetPath.Path;
            set
            {
                if (TargetPath.Path != value)
                {
                    TargetPath = new TargetPath(value);
                    RaisePropertyChanged(nameof(Path));
                }
            }
        }

        public override string ToString() => Path;
    }
}
