/*
 * Enumerates three update-file property kinds: NumPages, MenuOrder and MenuText.
 */
using System.Windows.Forms;

namespace com.Quabenor.Desktop.Updates
{
    public enum UpdateFilePropertyType
    {
        NumPages,
        MenuOrder,
        MenuText
    }
}
