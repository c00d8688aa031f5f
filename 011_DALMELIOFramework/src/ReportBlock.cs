/*
 * Report item for a Block element, which groups child items and can repeat them for each data row.
 * The constructor reads the block's attributes and builds child items from its child elements.
 * GetPDFElement either renders once against the parent data source or, when DataSource is set,
 * queries a list through DBConnHelper and renders once per row. Each rendering checks Visible, may
 * add a PDF bookmark, and hands the data source and outline to each child before asking it to
 * render. Recursive blocks re-create themselves from the same XML until the RecursiveCmd query
 * says to stop.
 */
namespace DALMELIO.Framework
{
    using iText.IO.Image;
    using iText.Kernel.Pdf;
    using iText.Layout;
    using iText.Layout.Element;
    using System;
    using System.Collections.Generic;
    using System.Data;
    using System.Xml.Linq;

    internal class ReportBlock : IReportBlock, IReportItem
    {
        public IReport Report { get; set; }

        public List<IReportItem> ReportItems { get; set; } = new List<IReportItem>();

        public bool Recursive { get; set; }
        public string RecursiveCmd { get; set; }
        public string RecursiveCmdParametersStr { get; set; }
        public string ParametersStr { get; set; }

        /// <summary>
        /// Recursive stays false unless the XML sets it.
        /// </summary>
        public ReportBlock(XElement reportItem, IReport report)
        {
            Recursive = false;
            Report = report;
            XMLConfig = reportItem;
            FillFromXML(reportItem);
        }

        public string Outline { get; set; }
        public PdfOutline ParentOutline { get; set; }

        public string TagName { get; set; }
        public string Name { get; set; }
        public string Visible { get; set; }
        public XElement XMLConfig { get; set; }

        /// <summary>
        /// 数据源
        /// </summary>
        public string DataSourceStr { get; set; }
        public IDataSource ParentDataSource { get; set; }

        /// <summary>
        /// Only attributes that are present overwrite properties; absent ones leave earlier values
        /// in place.
        /// </summary>
        public void FillFromXML(XElement reportItem)
        {
            if (reportItem.Attribute("Name") != null)
            {
                Name = reportItem.Attribute("Name").Value;
            }
            if (reportItem.Attribute("DataSource") != null)
            {
                DataSourceStr = reportItem.Attribute("DataSource").Value;
            }
            if (reportItem.Attribute("Outline") != null)
            {
                Outline = reportItem.Attribute("Outline").Value;
            }



            if (reportItem.Attribute("Recursive") != null)
            {
                Recursive = reportItem.Attribute("Recursive").Value.ToSafeBoolean();
            }
            if (reportItem.Attribute("RecursiveCmd") != null)
            {
                RecursiveCmd = reportItem.Attribute("RecursiveCmd").Value;
            }
            if (reportItem.Attribute("RecursiveCmdParameters") != null)
            {
                RecursiveCmdParametersStr = reportItem.Attribute("RecursiveCmdParameters").Value;
            }


            if (reportItem.Attribute("Visible") != null)
            {
                Visible = reportItem.Attribute("Visible").Value;
            }

            if (reportItem.Attribute("Parameters") != null)
            {
                ParametersStr = reportItem.Attribute("Parameters").Value;
            }

            // The child list is rebuilt from scratch on each call.
            AddReportItems(reportItem);
        }

        private void GetBlockPDFElement(Document document, IDataSource data)
        {
            // Visible is a binding expression evaluated against the current data source. A false
            // result skips the block and all its children, and an empty value means the block is
            // always shown.
            if (!string.IsNullOrEmpty(Visible))
            {
                var isShow = BindingParser.Parser(Visible, data).ToSafeBoolean();
                if (!isShow) return;
            }

            PdfOutline blockOutLine = null;
            // The caller must set ParentOutline when Outline is used. The empty paragraph carries
            // a fresh GUID as its named destination, so the new bookmark jumps to this spot in the
            // document.
            if (!string.IsNullOrEmpty(this.Outline))
            {
                blockOutLine = ParentOutline.AddOutline(BindingParser.Parser(this.Outline, data));
                var guid = System.Guid.NewGuid().ToSafeString();
                document.Add(new Paragraph("").SetDestination(guid));
                var dest = iText.Kernel.Pdf.Navigation.PdfDestination.MakeDestination(new iText.Kernel.Pdf.PdfString(guid));
                blockOutLine.AddDestination(dest);
            }
            else
            {
                // Without its own Outline, the children hang their bookmarks under the parent's
                // outline.
                blockOutLine = ParentOutline;
            }
            if (Recursive)
            {
                // data must be non-null here, because its Parameters feed the recursion query.
                DBConnHelper dbConnHelper = new DBConnHelper(Report, this.Report.Connection, data.Parameters, this.Report.ConnType);
                bool canRecursive = dbConnHelper.CanRecursive(RecursiveCmd, this.RecursiveCmdParametersStr);
                dbConnHelper.Dispose();
                // When the query allows recursion, non-block children render first, then a new
                // ReportBlock built from the same XML renders under the current outline. That copy
                // runs the query again, so nesting continues until CanRecursive returns false.
                // Block children of this block are skipped in this branch.
                if (canRecursive)
                {

                    foreach (IReportItem reportItem in ReportItems)
                    {
                        if (reportItem.GetType().Equals(this.GetType()))
                        {
                        }
                        else
                        {
                            reportItem.ParentDataSource = data;
                            reportItem.ParentOutline = blockOutLine;
                            reportItem.GetPDFElement(document);
                        }
                    }

                    ReportBlock reportItemObj = new ReportBlock(this.XMLConfig, Report);
                    reportItemObj.ParentDataSource = data;
                    reportItemObj.ParentOutline = blockOutLine;
                    reportItemObj.GetPDFElement(document);

                }
                else
                {
                    // When recursion stops, only nested ReportBlock children render and all other
                    // items are skipped.
                    foreach (IReportItem reportItem in ReportItems)
                    {
                        if (!reportItem.GetType().Equals(this.GetType()))
                        {
                        }
                        else
                        {
                            reportItem.ParentDataSource = data;
                            reportItem.ParentOutline = blockOutLine;
                            reportItem.GetPDFElement(document);
                        }
                    }
                }
            }
            else
            {

                // Non-recursive blocks render every child in document order.
                foreach (IReportItem reportItem in ReportItems)
                {
                    reportItem.ParentDataSource = data;
                    reportItem.ParentOutline = blockOutLine;
                    reportItem.GetPDFElement(document);
                }
            }


        }

        public void GetPDFElement(Document document)
        {
            if (string.IsNullOrEmpty(DataSourceStr))
            {
                GetBlockPDFElement(document, ParentDataSource);
            }
            else
            {
                // Parameters of the enclosing data source take precedence over the report's global
                // parameters.
                Dictionary<string, string> dictionary = this.Report.Parameters;
                if (ParentDataSource != null) dictionary = ParentDataSource.Parameters;
                DBConnHelper dbConnHelper = new DBConnHelper(Report, this.Report.Connection, dictionary, this.Report.ConnType);

                using (IListDataSource listDataSource = dbConnHelper.CreateListDataSource(this.DataSourceStr, this.ParentDataSource, Name, ParametersStr))
                {
                    dbConnHelper.Dispose();
                    if (listDataSource != null)
                    {
                        // Each row becomes the data source for one full rendering of the block and
                        // is disposed after use.
                        for (int i = 0; i < listDataSource.Count; i++)
                        {
                            GetBlockPDFElement(document, listDataSource[i]);
                            listDataSource[i].Dispose();
                        }

                        if (!string.IsNullOrEmpty(DataSourceStr))
                        {
                            listDataSource.Dispose();
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Element names are matched exactly, and any other child element is ignored.
        /// </summary>
        private void AddReportItems(XElement body)
        {
            ReportItems = new List<IReportItem>();
            foreach (XElement nodeEle in body.Elements())
            {
                IReportItem reportItemObj;
                if (nodeEle.Name.LocalName.Equals("DataTable"))
                {
                    reportItemObj = new TableData(nodeEle, Report);
                    ReportItems.Add(reportItemObj);
                }
                else if (nodeEle.Name.LocalName.Equals("Text"))
                {
                    reportItemObj = new TextSimple(nodeEle, Report);
                    ReportItems.Add(reportItemObj);
                }
                else if (nodeEle.Name.LocalName.Equals("Image"))
                {
                    reportItemObj = new ReportImage(nodeEle, Report);
                    ReportItems.Add(reportItemObj);
                }
                else if (nodeEle.Name.LocalName.Equals("Block"))
                {
                    reportItemObj = new ReportBlock(nodeEle, Report);
                    ReportItems.Add(reportItemObj);
                }
                else if (nodeEle.Name.LocalName.Equals("PageBreak"))
                {
                    reportItemObj = new PageBreak(nodeEle, Report);
                    ReportItems.Add(reportItemObj);
                }
            }
        }
    }
}
