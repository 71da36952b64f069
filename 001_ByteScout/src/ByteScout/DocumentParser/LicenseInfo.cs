/*
 * Holds license details whose setters are internal, so only this assembly fills them, and renders
 * them as one pipe-separated line of text.
 */
using System.Security.AccessControl;

namespace ByteScout.DocumentParser
{
    public class LicenseInfo
    {


        #region Properties

        public string LicenseType { get; internal set; }

        public string UpdatesExpireOn { get; internal set; }

        public string LimitType { get; internal set; }

        public string LimitTerm { get; internal set; }

        public long Limit { get; internal set; }

        public long Remainder { get; internal set; }

        public string LicenseKey { get; internal set; }

        public string DLLVersion { get; internal set; }

        public string HardwareID {
            get;
            internal set;
        }

        #endregion


        /// <summary>
        /// Formats all nine properties in declaration order, with UpdatesExpireOn labelled
        /// UpdatesDate; any null string property appears as empty text.
        /// </summary>
        public override string ToString()
        {
            return string.Format(@"LicenseType = {0} | UpdatesDate = {1} | LimitType = {2} | LimitTerm = {3} | Limit = {4} | Remainder = {5} | Key = {6} | DLLVersion = {7} | HWID = {8}",
                LicenseType, UpdatesExpireOn, LimitType, LimitTerm, Limit, Remainder, LicenseKey, DLLVersion, HardwareID);
        }

    }


}
