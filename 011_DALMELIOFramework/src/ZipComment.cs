/*
 * Carries the metadata stored in a zip comment and converts it to and from text with a tamper
 * check. Converting to a string stamps BuildMark with a hash of the serialized object, followed by
 * SecurityHelper.GetRandom(32). Converting back from a string or from raw bytes recomputes that
 * hash and throws when it does not match.
 */
using System;
using System.Collections.Generic;
using System.Text;

namespace DALMELIO.Framework
{
	/// <summary>
	/// 压缩包注解
	/// </summary>
    public class ZipComment
    {
		public string 专业标识 { get; set; }
		public string 文件标识 { get; set; }
		public string 工具版本号 { get; set; }
		public string 业务版本 { get; set; }
		public string 最低软件版本 { get; set; }
		public string 文件备注 { get; set; }
		public string 专业名称 { get; set; }
		public DateTime 文件生成时间 { get; set; }
		public string 文件列表校验码 { get; set; }
		public string BuildMark { get; set; }
		public List<MD5Item> 文件列表 = new List<MD5Item>();

        public static implicit operator string(ZipComment obj)
        {
            obj.BuildMark = obj.CalcBuildMark();
            return obj.SerializeObject();
        }

		public static implicit operator ZipComment(byte[] datas)
		{
			// Tries code pages 936 and 54936, UTF-8 and the default encoding in that order; any
			// exception, including a failed check, moves on to the next encoding, and the first
			// success wins.
			var encs = new List<Encoding>() { Encoding.GetEncoding(936), Encoding.UTF8, Encoding.GetEncoding(54936), Encoding.Default };
			foreach (var enc in encs)
			{
				try
				{
					ZipComment item = enc.GetString(datas);
					return item;
				}
				catch { }
			}
			throw new Exception("未能解析文件信息！");
		}

        public static implicit operator ZipComment(string value)
        {
			if(string.IsNullOrEmpty(value))
				throw new Exception("文件信息丢失！");

			var index = value.IndexOf("\"BuildMark\":\"");
			if(index<0)
				throw new Exception("文件信息被篡改！");

			// 13 is the length of the "BuildMark":" prefix; the next 96 characters are taken as
			// the stamped mark.
			var checkSum = value.Substring(index+13,96);
			// Removing the mark leaves an empty BuildMark, the same text CalcBuildMark hashed, so
			// the check passes only while the serialized text is unchanged.
			if (!checkSum.StartsWith(string.Format("BuildMark:{0}", value.Replace(checkSum,"")).MD5StringHash()))
				throw new Exception("文件信息解包失败！");

			return value.DeserializeObject<ZipComment>();
		}

        private string CalcBuildMark()
        {
            // BuildMark is blanked for hashing and restored in finally, so the object is left
            // unchanged even when serialization throws.
            var checkSum = this.BuildMark;
            try
            {
                this.BuildMark = "";
                return $"{string.Format("BuildMark:{0}", this.SerializeObject()).MD5StringHash()}{SecurityHelper.GetRandom(32)}";
            }
            finally
            {
                this.BuildMark = checkSum;
            }
        }
    }

    /// <summary>
    /// 文件散列列表项
    /// </summary>
    public class MD5Item
    {
        /// <summary>
        /// 文件名
        /// </summary>
        public string File { get; set; }

        /// <summary>
        /// 文件的MD5散列值
        /// </summary>
        public string MD5 { get; set; }
    }
}
