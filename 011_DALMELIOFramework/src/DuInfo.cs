/*
 * Plain data shapes for an update exchange: UpdateRequest carries a client's machine details as
 * strings, and UpdateResponse answers with FileItem descriptions for the launcher, the product and
 * a list of extensions. The types hold no logic; a FileItem can nest further FileItems through
 * Framework and Resource.
 */
using System;
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using System.Windows.Controls;

namespace DALMELIO.Framework
{
    internal class FileItem
    {
        public string Name { get; set; }
        public string Url { get; set; }
        public string MD5 { get; set; }
        public string Version { get; set; }
        public string Note { get; set; }
        /// <summary>
        /// Framework and Resource are themselves FileItems, so one item can carry two child
        /// descriptions, each with its own Url, MD5 and Version.
        /// </summary>
        public FileItem Framework { get; set; }
        public FileItem Resource { get; set; }

    }

    /// <summary>
    /// E_DU更新符合客户端接口规则的响应体
    /// </summary>
    internal class UpdateResponse
    {
        /// <summary>
        /// 启动器更新文件描述
        /// <summary>
        public FileItem Launcher { get; set; }
        /// <summary>
        /// 产品更新文件描述
        /// </summary>
        public FileItem Product { get; set; }

        /// <summary>
        /// 拓展更新文件描述
        /// <summary>
        public List<FileItem> Extensions { get; set; }

    }



    /// <summary>
    /// E_DU更新符合客户端接口规则的请求体
    /// </summary>
    internal class UpdateRequest
    {
        public string IP { get; set; }
        public string Mac { get; set; }
        public string HostName { get; set; }
        public string Windows { get; set; }
        public string CPU { get; set; }
        public string Memory { get; set; }
        public string Disk { get; set; }

    }



}
