/*
 * iText IEventHandler that also carries a PdfDocumentEvent in its Type property.
 */
using System;
using iText.Kernel.Events;

namespace DALMELIO.Framework
{
    public interface ReportEventHandler : IEventHandler
    {
        PdfDocumentEvent Type { get; set; }
    }
}
