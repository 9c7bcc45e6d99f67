namespace MyUnits
{
    /// <summary>
    /// MainPage's data context. Its lists are loaded by StorageHelper, so LoadData only marks the
    /// page as loaded.
    /// </summary>
    public class MainViewModel
    {
        public bool IsDataLoaded { get; private set; }

        public void LoadData()
        {
            IsDataLoaded = true;
        }
    }
}
