/*
 * Print takes a ReportType plus a string-keyed dictionary of object values.
 */
using Forooshgah.Common;
using System.Collections.Generic;

namespace Forooshgah.Service
{
    public interface IPrintService
    {
        void Print(ReportType reportType, Dictionary<string,object> dic);
    }
}
