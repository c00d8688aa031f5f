/*
 * Runs bid-file generation: for the chosen bid type it reads the list of step nodes from the
 * "标书生成" data node, builds each step by reflection and executes them in document order, stopping
 * at the first failure. After all steps succeed it copies the packaged zip from WorkDir to
 * SavePath, renaming it with its MD5 hash for tender bids, and separately copies an unencrypted
 * zip if one was produced.
 */
using System;
using System.IO;
using System.Windows;
using System.Xml;
using DALMELIO.Core;
using DALMELIO.Core.Controls.MessageBox;
using DALMELIO.Core.Util;
using DALMELIO.Core.ViewModels;

namespace DALMELIO.Issuance.Command
{
    public class BidFileGenerator
    {
        public BaseDataModel Model { get; set; }
        /// <summary>
        /// 工程目录
        /// </summary>
        public string WorkDir { get; set; }

        /// <summary>
        /// 保存目录
        /// </summary>

        public string SavePath { get; set; }
        public BidFileGenerator(BaseDataModel model, string dir, string savePath)
        {
            Model = model;
            WorkDir = dir;
            SavePath = savePath;
        }


        /// <summary>
        /// Example: a node named "Zip" resolves to DALMELIO.Issuance.Command.ZipAtom. Because the
        /// name is not assembly-qualified, Type.GetType looks only in the calling assembly and core
        /// library; an unknown name returns null and the node is then skipped.
        /// </summary>
        public Atom CreateAtom(string type, XmlNode conf)
        {
            Type tp = Type.GetType(typeof(Atom).Namespace + "." + type + "Atom");

            if (tp == null)
            {
                return null;
            }
            object[] constructArgs = { conf, Model, WorkDir };
            return Activator.CreateInstance(tp, constructArgs) as Atom;
        }

        public bool CreateBidFile(BidType Type)
        {
            DataModel dataModel = new DataModel("标书生成");
            // Maps BidZB, BidKZJ, BidDY and BidTB to the child elements 招标, 控制价, 答疑 and 投标; any
            // other value yields null and generation fails immediately.
            var nodeList = Type==BidType.BidZB?dataModel.Node.SelectSingleNode("招标").ChildNodes: Type == BidType.BidKZJ ? dataModel.Node.SelectSingleNode("控制价").ChildNodes : Type == BidType.BidDY ? dataModel.Node.SelectSingleNode("答疑").ChildNodes : Type == BidType.BidTB ? dataModel.Node.SelectSingleNode("投标").ChildNodes:null;
            if (nodeList == null)
            {
                return false;
            }

            foreach (XmlNode node in nodeList)
            {
                // A node runs when it has no MustHave attribute, when MustHave reads true, or when
                // its Source file exists under WorkDir; so a step marked MustHave false is skipped
                // only when its Source file is absent.
                if (node.Attributes["MustHave"] == null || new DataModel(node).GetValue("MustHave").ToSafeBoolean(true) || File.Exists(Path.Combine(WorkDir, node.Attributes["Source"].Value)))
                {
                    if (node.Attributes["Visible"] == null || new DataModel(node.GetXPath()).GetValueAsBoolean("Visible"))
                    {
                        //可见性检查
                        var atom = CreateAtom(node.Name, node);

                        // A null atom or a disabled step is skipped silently; only a false Execute
                        // aborts the whole run.
                        if (atom != null && atom.IsEnabled() && !atom.Execute())
                        {
                            return false;
                        }
                    }
                }
            }

            if (File.Exists(Path.Combine(WorkDir, "标书.zip")))
            {
                FileHelper.Copy(Path.Combine(WorkDir, "标书.zip"), SavePath, true);

                // For tender bids the saved zip gets its MD5 hash inserted before the extension.
                // Example: SavePath D:\out\bid.zip with hash abc becomes D:\out//bid.abc.zip, and
                // the unhashed copy is deleted.
                if(Type.Equals(BidType.BidTB))
                {
                    var MD5Hash = FileHelper.GetMD5HashFromFile(SavePath);
                    var destFileName = Path.GetDirectoryName(SavePath) + "//" + Path.GetFileNameWithoutExtension(SavePath) + "." + MD5Hash + Path.GetExtension(SavePath);
                    FileHelper.Copy(SavePath,destFileName, true);
                    File.Delete(SavePath);
                }
            }

            if (File.Exists(Path.Combine(WorkDir, "未加密标书.zip")))
            {
                
                // The unencrypted package is saved with a "2" appended to its name; for region 成都
                // the file name also gains a 未加密 prefix, so D:\out\bid.zip yields
                // D:\out\未加密bid.zip2, otherwise D:\out\bid.zip2.
                if (GEB7ServiceManager.SlnService.CurrentSln.Region.Equals("成都"))
                {
                    var path = System.IO.Path.GetDirectoryName(SavePath) + "\\未加密" + System.IO.Path.GetFileName(SavePath);
                    FileHelper.Copy(Path.Combine(WorkDir, "未加密标书.zip"), path + "2", true);
                }
                else
                {
                    FileHelper.Copy(Path.Combine(WorkDir, "未加密标书.zip"), SavePath + "2", true);
                }
            }

            return true;
        }


    }
}
