// Stand-in for Stimulsoft Reports (Stimulsoft.Report: report engine, viewer and exports): keeps
// what it is given (the loaded template, variables, databases, registered data, printer settings)
// and renders, shows, prints and exports nothing.
//
// A template is plain XML, read by Load and written by SaveToByteArray:
//   <StiReport Name="...">
//     <Variable Name="TarikhShamsi" Value="" />
//     <Page Name="Page1">
//       <Container Name="ReportTitle" Top="0" Left="0" Width="8" Height="1">
//         <Text Name="TarikhAsliText" Top="0.2" Height="0.3" Text="" />
//         <Image Name="Image1" />  <BarCode Name="CodeZedeJalBarCode" Code="" />
//       </Container>
//     </Page>
//   </StiReport>
using System;
using System.Collections.Generic;
using System.Data;
using System.IO;
using System.Linq;
using System.Windows;
using System.Xml.Linq;
using Stimulsoft.Report.Components;
using Stimulsoft.Report.Dictionary;

namespace Stimulsoft.Report
{
    public class StiReport
    {
        public string ReportName { get; set; }
        public StiDictionary Dictionary { get; } = new StiDictionary();
        public StiPagesCollection Pages { get; } = new StiPagesCollection();
        public StiPrinterSettings PrinterSettings { get; } = new StiPrinterSettings();
        /// <summary>Data given to RegData, by name (a DataTable's TableName when no name is given).</summary>
        public Dictionary<string, object> RegisteredData { get; } = new Dictionary<string, object>();
        public bool IsRendered { get; private set; }

        /// <summary>The report itself: the stand-in compiles nothing.</summary>
        public StiReport CompiledReport => this;

        /// <summary>Raised by the viewer's print button; no viewer opens here, so it is never raised.</summary>
        public event EventHandler Printing;

        public object this[string name]
        {
            get => Dictionary.Variables[name]?.Value;
            set
            {
                var variable = Dictionary.Variables[name];
                if (variable == null)
                    Dictionary.Variables.Add(variable = new StiVariable(name));
                variable.Value = value;
            }
        }

        public void Load(string path) => Load(File.ReadAllBytes(path));

        public void Load(Stream stream)
        {
            var memory = new MemoryStream();
            stream.CopyTo(memory);
            Load(memory.ToArray());
        }

        public void Load(byte[] bytes)
        {
            var root = XDocument.Load(new MemoryStream(bytes)).Root;
            ReportName = (string)root.Attribute("Name") ?? ReportName;
            Dictionary.Variables.Clear();
            foreach (var v in root.Elements("Variable"))
                Dictionary.Variables.Add(new StiVariable((string)v.Attribute("Name")) { Value = (string)v.Attribute("Value") });
            Pages.Clear();
            foreach (var p in root.Elements("Page"))
                Pages.Add((StiPage)StiComponent.FromXml(p));
        }

        public byte[] SaveToByteArray()
        {
            var root = new XElement("StiReport", new XAttribute("Name", ReportName ?? ""),
                Dictionary.Variables.Select(v => new XElement("Variable", new XAttribute("Name", v.Name), new XAttribute("Value", v.Value ?? ""))),
                Pages.Select(p => p.ToXml()));
            var memory = new MemoryStream();
            root.Save(memory);
            return memory.ToArray();
        }

        public void Compile()
        {
        }

        public void Render() => Render(true);

        public void Render(bool showProgress)
        {
            IsRendered = true;
        }

        public void ShowWithWpf(Window owner)
        {
        }

        public void ShowWithWpf(Window owner, bool dialogWindow)
        {
        }

        public void Print()
        {
        }

        public void Print(bool showPrintDialog)
        {
        }

        public void RegData(object data) => RegData((data as DataTable)?.TableName ?? "", data);

        public void RegData(string name, object data)
        {
            RegisteredData[name] = data;
        }
    }

    public class StiPrinterSettings
    {
        public string PrinterName { get; set; }
        public short Copies { get; set; } = 1;
        public System.Windows.Forms.DialogResult PrintDialogResult { get; set; }
    }

    public class StiPagesCollection : List<StiPage>
    {
        public StiPage this[string name] => this.FirstOrDefault(p => p.Name == name);
    }

    public static class StiOptions
    {
        public static class Viewer
        {
            public static class Windows
            {
                public static bool ShowOpenButton { get; set; } = true;
                public static bool ShowThumbsPanel { get; set; } = true;
                public static bool ShowBookmarksPanel { get; set; } = true;
                public static bool ShowSendEMailButton { get; set; } = true;
                public static bool ShowPageNewButton { get; set; } = true;
                public static bool ShowPageDesignButton { get; set; } = true;
            }
        }
    }
}
