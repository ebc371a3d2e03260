using System.Windows.Forms;
 

namespace Revit.SDK.ATLExport
{
    /// <summary>
    /// Define Export format
    /// </summary>
    public enum ExportFormat
    {
        /// <summary>
        /// ATL format
        /// </summary>
        ATL
    }
}
