/*
 * Packs a folder into a zip, either plain or with a ZipComment, and unpacks zips or reads their
 * comments back through ZipHelper. The comment records region and version data, an MD5 list of the
 * files and a checksum over that list. Each build deletes the output first. The two comment
 * builders differ in the metadata they copy: one adds the business and minimum software versions,
 * the other adds remarks and a combined region, industry and specialty display name.
 */
using System;
using System.IO;

namespace DALMELIO.Framework
{
    public class ZipAtom
    {
        #region 生成文件标识
        private string CalcZipComment(string folder, string filemark)
        {
            var comment = new ZipComment
            {
                专业标识 = ServiceManager.Region.专业标识,
                文件标识 = filemark,
                业务版本 = ServiceManager.Region.业务版本,
                工具版本号 = ServiceManager.Region.当前版本,
                最低软件版本 = ServiceManager.Region.最低软件版本,
                文件生成时间 = DateTime.Now,
            };

            var files = "";
            var dirInfo = new DirectoryInfo(folder);
            // GetFiles lists only top-level files, so files in subfolders are neither hashed nor
            // listed.
            foreach (var fi in dirInfo.GetFiles())
            {
                var file = new MD5Item { File = fi.Name, MD5 = fi.FullName.MD5FileHash() };
                comment.文件列表.Add(file);
                files += $"#{file.File}{file.MD5}@";
            }
            // For a.xml hashing to H1 and b.txt to H2, the string hashed is
            // ###a.xmlH1@#b.txtH2@@@.
            comment.文件列表校验码 = $"##{files}@@".MD5StringHash();
            return comment;
        }

        public virtual void ZipFolder(string folder, string outzip)
        {
            GFileHelper.FileDelete(outzip, 5);
            // Passes an empty comment, unlike BuildBidFile, which passes a ZipComment.
            ZipHelper.ZipFolder(folder, outzip, "");
        }

        public virtual void BuildBidFile(string folder, string outname, BidSort sortmark)
        {
            // Turns the BidSort value into its member name with Enum.GetName and builds with that
            // name as the file mark.
            this.BuildBidFileEx(folder, outname, Enum.GetName(sortmark.GetType(), sortmark));
        }

        public virtual void BuildBidFileEx(string folder,string outname, string sortmark)
        {
            //增加文件标识
            var comment = CalcZipComment(folder, sortmark);
            GFileHelper.FileDelete(outname, 5);
            // The ZipComment converts implicitly to a string here, which stamps its BuildMark and
            // serializes it.
            ZipHelper.ZipFolder(folder, outname, comment);
        }


        public virtual void BuildBidFile(string folder, string outname, BidSort sortmark, string FileRemarks="")
        {
            this.BuildBidFileEx(folder, outname, sortmark.ToSafeString(""), FileRemarks);
        }

        public virtual void BuildBidFileEx(string folder, string outname, string sortmark, string FileRemarks)
        {
            //增加文件标识
            var comment = CalcZipComment(folder, sortmark, FileRemarks);
            GFileHelper.FileDelete(outname, 5);
            ZipHelper.ZipFolder(folder, outname, comment);
        }

        private string CalcZipComment(string folder, string filemark, string FileRemarks)
        {
            var comment = new ZipComment
            {
                专业标识 = ServiceManager.Region.专业标识,
                文件标识 = filemark,
                工具版本号 = ServiceManager.RModule.Region.当前版本,
                文件备注 = FileRemarks,
                专业名称 = ServiceManager.Region.地区.显示名 + "_" + ServiceManager.Region.行业.显示名 + "_" +ServiceManager.Region.专业.显示名,
                文件生成时间 = DateTime.Now,
            };

            var files = "";
            var dirInfo = new DirectoryInfo(folder);
            foreach (var fi in dirInfo.GetFiles())
            {
                var file = new MD5Item { File = fi.Name, MD5 = fi.FullName.MD5FileHash() };
                comment.文件列表.Add(file);
                files += $"#{file.File}{file.MD5}@";
            }
            comment.文件列表校验码 = $"##{files}@@".MD5StringHash();
            return comment;
        }
        #endregion

        public virtual void UnZip(string zip, string path)
        {
            ZipHelper.UnZipFile(zip, path);
        }

        public ZipComment ReadComment(string zip)
        {
            return ZipHelper.ReadCommentBytes(zip);
        }
    }
}
