// Replaces the PdfiumViewer library, which NuGet does not serve here; rendering goes to Docnet.Core.
namespace PdfiumViewer
{
    /// <summary>
    /// PdfDocument.Render always scales by dpi/72, which is what CorrectFromDpi asks for.
    /// </summary>
    public enum PdfRenderFlags
    {
        CorrectFromDpi = 1
    }
}
