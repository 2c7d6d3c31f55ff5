/*
 * Pairs a PackageAttribPairs value with a class name string, held in two plain get/set properties.
 */
using Quabenor.DesktopSDK.PenComm.Interop;

namespace ProductionFlashing
{
    /// <summary>
    /// Description of PenletAttribsInfo.
    /// </summary>
    internal class PenletAttribsInfo
    {
        private PackageAttribPairs attribPairs;
        private string className;

        /// <summary>
        /// Neither setter checks its value, so null or empty input is stored and read back
        /// unchanged.
        /// </summary>
        public PackageAttribPairs AttribPairs
        {
            get
            {
                return attribPairs;
            }

            set
            {
                attribPairs = value;
            }
        }

        public string ClassName
        {
            get
            {
                return className;
            }

            set
            {
                className = value;
            }
        }
    }
}
