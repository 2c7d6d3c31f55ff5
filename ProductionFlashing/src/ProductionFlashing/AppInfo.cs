namespace ProductionFlashing
{
    /// <summary>
    /// Plain holder for an app package's file, version and id, as FlashingUtil.ReadAppInfo reads
    /// them; no field is checked, so each may be null until set.
    /// </summary>
    public class AppInfo
    {
        private string fileName;

        public string FileName
        {
            get { return fileName; }
            set { fileName = value; }
        }

        private string version;

        public string Version
        {
            get { return version; }
            set { version = value; }
        }

        private string guid;

        public string Guid
        {
            get { return guid; }
            set { guid = value; }
        }
    }
}
