// Small working replacement of the SHDocVw COM interop assembly (Microsoft Internet Controls,
// ieframe.dll), written for the member this program calls: IWebBrowser2.Silent.

using System.Runtime.InteropServices;

namespace SHDocVw
{
    /// <summary>
    /// The WebBrowser control's automation interface, under its real interface id. It is declared
    /// as a dispatch interface, so each call goes through IDispatch::Invoke with the member's
    /// DISPID and the order of the members does not matter: only the ones the program uses are
    /// declared.
    /// </summary>
    [ComImport]
    [Guid("D30C1661-CDAF-11D0-8A3E-00C04FC9E26E")]
    [InterfaceType(ComInterfaceType.InterfaceIsIDispatch)]
    public interface IWebBrowser2
    {
        /// <summary>
        /// Whether the browser suppresses its dialog boxes (script errors among them).
        /// DISPID_SILENT, 551.
        /// </summary>
        [DispId(551)]
        bool Silent { get; set; }
    }
}
