namespace Jaltetor.TechWriter.Common
{
    /// <summary>
    /// Makes a PDF document from the build's DocBook. A project file may name it among its outputs;
    /// how it publishes is not written yet (the outputs' issue writes it), so it can't be made.
    /// </summary>
    public abstract class PdfOutput : Output
    {
    }
}
