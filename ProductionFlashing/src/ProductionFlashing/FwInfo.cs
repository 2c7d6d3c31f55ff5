/*
 * Carries four build descriptors as plain strings; each property just reads or writes its backing
 * field, which stays null until assigned.
 */
namespace ProductionFlashing
{
    public class FwInfo
    {
        private string buildVersion;

        public string BuildVersion
        {
            get { return buildVersion; }
            set { buildVersion = value; }
        }

        private string buildNumber;

        public string BuildNumber
        {
            get { return buildNumber; }
            set { buildNumber = value; }
        }

        private string buildDate;

        /// <summary>
        /// The date is stored as text, so no date format is enforced or checked here.
        /// </summary>
        public string BuildDate
        {
            get { return buildDate; }
            set { buildDate = value; }
        }

        private string buildBranch;

        public string BuildBranch
        {
            get { return buildBranch; }
            set { buildBranch = value; }
        }

    }
}
