namespace Modules.UI.Importing.ViewModels
{
    /// <summary>A place media can be imported to (a media player or buffer column), picked by the user.</summary>
    public class ImportBin : ImportViewModel
    {
        private bool _isSelected;

        public ImportBin(string id, string name, bool isSelected)
        {
            ID = id;
            Name = name;
            _isSelected = isSelected;
        }

        public string ID { get; }
        public string Name { get; }
        public bool IsSelected { get { return _isSelected; } set { Set(ref _isSelected, value); } }
    }
}
