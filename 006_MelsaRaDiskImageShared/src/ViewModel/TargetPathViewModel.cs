using MelsaRa.DiskImage.Shared.Logic.Info;
using MelsaRa.Shared.Lib.UI.MVVM;

namespace MelsaRa.DiskImage.Shared.ViewModel
{
    /// <summary>
    /// A target folder in the settings list, with its place in the order of preference.
    /// </summary>
    public class TargetPathViewModel : ObservableObject
    {
        private int _Index;

        public TargetPath TargetPath { get; private set; }

        public TargetPathViewModel(TargetPath targetPath, int index)
        {
            TargetPath = targetPath;
            _Index = index;
        }

        public int Index
        {
            get => _Index;
            set => Set(ref _Index, value);
        }

        /// <summary>
        /// A new path makes a new TargetPath, so the one read from the settings stays unchanged.
        /// </summary>
        public string Path
        {
            get => TargetPath.Path;
            set
            {
                TargetPath = new TargetPath(value);
                RaisePropertyChanged();
            }
        }
    }
}
