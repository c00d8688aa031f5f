/*
 * Two plain property holders with no behaviour: FileValidatedInfo carries three strings and a list
 * of FileMd5Info entries, each of which holds two strings.
 */
using ICSharpCode.Core;
using System.Collections.Generic;
using System.IO.Compression;
using Newtonsoft.Json;
using DALMELIO.Core.Util;
using System.Xml.XPath;

namespace DALMELIO.Core.Util
{
	internal class FileValidatedInfo
	{
		public string 工具版本号 { get; set; }
		public string 文件生成时间 { get; set; }
		public string 校验位 { get; set; }

		public List<FileMd5Info> 文件验证信息 = new List<FileMd5Info>();
	}

	public class FileMd5Info
	{
		public string 文件名 { get; set; }
		public string 文件MD5 { get; set; }
	}
}
