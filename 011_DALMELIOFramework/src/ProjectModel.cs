/*
 * Holds a project file's header data and converts it to and from JSON text guarded by a FileMark
 * check value. Converting a Project to a string recomputes FileMark with CalcFileMark and then
 * serializes it. Converting a string back checks the mark against a hash of the rest of the text
 * before deserializing. The byte-array conversion decodes the bytes with several encodings in turn
 * and passes each result through the string conversion.
 */
using DALMELIO.Framework;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Security.Cryptography;
using System.Text;

namespace DALMELIO.Framework
{
    /// <summary>
    /// 工程信息模型
    /// </summary>
    public class Project
    {
        #region 隐式强制操作

        /// <summary>
        /// 隐式强制转换为 字符串
        /// </summary>
        /// <param name="obj"></param>
        public static implicit operator string(Project obj)
        {
            // FileMark is overwritten on the source object before serializing, so the written mark
            // matches the current field values.
            obj.FileMark = obj.CalcFileMark();

            return JsonHelper.SerializeObject(obj);
        }

        /// <summary>
        /// 隐式转换为 工程对象
        /// </summary>
        /// <param name="datas"></param>
        public static implicit operator Project(byte[] datas)
        {
            // Order matters: the first encoding whose text passes the check and deserializes is
            // used.
            var objs = new List<Encoding>()
            {
                Encoding.GetEncoding(936),
                Encoding.UTF8,
                Encoding.GetEncoding(54936),
                Encoding.Default
            };

            // Any exception from decoding, the mark check or deserializing is swallowed and the
            // next encoding is tried. The exception below is thrown only after all four have
            // failed.
            foreach (var obj in objs)
            {
                try
                {
                    Project project = (Project)obj.GetString(datas);
                    return project;
                }
                catch
                { }
            }

            throw new Exception("未能解析工程文件信息！");
        }

        /// <summary>
        /// 隐式转换为 工程对象
        /// </summary>
        /// <param name="value"></param>
        public static implicit operator Project(string value)
        {
            if (string.IsNullOrEmpty(value)) throw new Exception("工程文件信息丢失！");

            // The mark is found by this literal text, so the JSON must have no space around the
            // colon for the search to succeed.
            var lj = "\"FileMark\":\"";
            var strpos = value.IndexOf(lj);
            if (strpos < 0) throw new Exception("工程文件信息被篡改！");

            // Takes 32 + 64 = 96 characters after the marker; Substring throws
            // ArgumentOutOfRangeException if fewer remain. Removing them from the text leaves
            // "FileMark":"" in place. That is the same text CalcFileMark hashed with an empty
            // FileMark, so the recomputed hash must be a prefix of the stored mark.
            var md5 = value.Substring(strpos + lj.Length, 32 + 64);
            if (!md5.StartsWith(SecurityHelper.MD5StringHash($"FileMark:{value.Replace(md5, "")}"))) throw new Exception("工程文件信息解包失败！");

            return JsonHelper.DeserializeObject<Project>(value);
        }
        #endregion

        #region 配置信息

        /// <summary>
        /// 工程标识
        /// </summary>
        public string GUID { get; set; }

        /// <summary>
        /// 专业标识
        /// </summary>
        public string 专业标识 { get; set; }

        /// <summary>
        /// 文件标识
        /// </summary>
        public string 文件标识 { get; set; }

        /// <summary>
        /// 创建日期
        /// </summary>
        public DateTime CreateDate { get; set; } = DateTime.Now;

        /// <summary>
        /// 更新日期
        /// </summary>
        public DateTime UpdateDate { get; set; } = DateTime.Now;

        /// <summary>
        /// 业务版本
        /// </summary>
        public string 业务版本 { get; set; }

        /// <summary>
        /// 限定软件版本
        /// </summary>
        public bool 限定软件版本 { get; set; }

        /// <summary>
        /// 创建版本
        /// </summary>
        public string CreateVers { get; set; }

        /// <summary>
        /// 编制时间
        /// </summary>
        public DateTime BuildDate { get; set; }

        /// <summary>
        /// 编制人
        /// </summary>
        public string Builder { get; set; }

        /// <summary>
        /// 更新版本
        /// </summary>
        public string UpdateVers { get; set; }

        /// <summary>
        /// 更新标记（-Cm0.0.0）
        /// </summary>
        public string UpdateMark { get; set; }
        #endregion

        #region 颁发信息
        /// <summary>
        /// 颁发信息
        /// </summary>
        public List<Issuance> Issuances { get; set; }
        #endregion

        #region 工程文件标记

        /// <summary>
        /// 工程文件标记
        /// </summary>
        public string FileMark { get; set; }

        /// <summary>
        /// 计算工程文件标记
        /// </summary>
        public string CalcFileMark()
        {
            // The current mark is saved here and restored in finally, so the object keeps its
            // FileMark even if serialization throws.
            var fileMark = this.FileMark;

            try
            {
                // Hashing with an empty FileMark keeps the hash independent of any old mark. The
                // string conversion can then reproduce it by cutting the mark back out of the
                // text.
                this.FileMark = "";
                // The mark is the hash of "FileMark:" plus the JSON, followed by
                // SecurityHelper.GetRandom(32). On load only the hash prefix is compared, so the
                // appended part is not checked.
                return $"{SecurityHelper.MD5StringHash($"FileMark:{JsonHelper.SerializeObject(this)}")}{SecurityHelper.GetRandom(32)}";
            }
            finally
            {
                this.FileMark = fileMark;
            }
        }
        #endregion

        #region 答疑记录
        /// <summary>
        /// 历次答疑记录
        /// </summary>
        public List<Answer> Answers { get; set; } = new List<Answer>();
        #endregion
    }

    #region 定义子项package

    /// <summary>
    /// 颁发信息
    /// </summary>
    public class Issuance
    {
        /// <summary>
        /// 颁发单位
        /// </summary>
        public string Mark { get; set; }

        /// <summary>
        /// 颁发时间
        /// </summary>
        public DateTime Time { get; set; }


    }

    /// <summary>
    /// 答疑记录
    /// </summary>
    public class Answer
    {
        /// <summary>
        /// 答疑次数
        /// </summary>
        public int No { get; set; }

        /// <summary>
        /// 答疑目录
        /// </summary>
        public string Folder { get; set; }

        /// <summary>
        /// 答疑时间
        /// </summary>
        public DateTime Time { get; set; }
    }
    #endregion
}
