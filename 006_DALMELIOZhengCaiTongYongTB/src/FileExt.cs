/*
 * Shares five lowercase file-name extensions as static read-only strings, each with its leading
 * dot.
 */
using System.Windows;
using DALMELIO.Framework;

namespace DALMELIO.ZhengCai.TongYong.TB
{
    public class FileExt
    {
        public static readonly string PDF = ".pdf";
        public static readonly string DOCX = ".docx";
        public static readonly string XLS = ".xls";
        public static readonly string XLSX = ".xlsx";
        public static readonly string HTML = ".html";
    }
}
