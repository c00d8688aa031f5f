/*
 * Holds the string data of one selection: a guid, package name and code, evaluation name, group
 * name and code, a union flag and the section content. Every property is a plain get/set with no
 * validation and no change notification.
 */
using System;

namespace DALMELIO.ViewModels
{
    public class SelectionInfo
    {
        /// <summary>
        /// Backing fields for the first four properties; the getters return them unchanged and the
        /// setters store whatever is passed, including null.
        /// </summary>
        private string _guid;
        private string _bidName;
        private string _bidCode;
        private string _evaluationName;

        /// <summary>
        /// Guid is stored as a string here, not as System.Guid, so any text is accepted.
        /// </summary>
        public string Guid
        {
            get
            {
                return _guid;
            }

            set
            {
                _guid = value;
            }
        }
        /// <summary>
        /// 分包名称
        /// </summary>
        public string BidName
        {
            get
            {
                return _bidName;
            }

            set
            {
                _bidName = value;
            }
        }
        /// <summary>
        /// 分包编号
        /// </summary>
        public string BidCode
        {
            get
            {
                return _bidCode;
            }

            set
            {
                _bidCode = value;
            }
        }
        /// <summary>
        /// 评标名称
        /// </summary>
        public string EvaluationName
        {
            get
            {
                return _evaluationName;
            }

            set
            {
                _evaluationName = value;
            }
        }

        /// <summary>
        /// 组别名称
        /// </summary>
        public string GroupName { get; set; }
        /// <summary>
        /// 组别编号
        /// </summary>
        public string GroupCode { get; set; }
        /// <summary>
        /// 是否允许联合体
        /// </summary>
        public string IsUnion { get; set; }
        /// <summary>
        /// 标段主要内容
        /// </summary>
        public string BidContent { get; set; }
    }
}
