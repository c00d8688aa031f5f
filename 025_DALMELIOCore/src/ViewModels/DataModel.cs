using DALMELIO.Core.Util;
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.IO;
using System.Xml;
using System.Xml.XPath;

namespace DALMELIO.Core.ViewModels
{
    /// <summary>
    /// Data model over the open solution's Data.xml (root element "DALMELIO"); the document, root,
    /// navigator and model set are static and shared by all instances, as in TempDataModel.
    /// </summary>
    public class DataModel : BaseDataModel
    {
        static XmlDocument _gdoc = null;

        static XmlNode _gnode = null;

        static XPathNavigator _gnavigator = null;

        static ConcurrentDictionary<string, List<WeakReference>> _modelSet = new ConcurrentDictionary<string, List<WeakReference>>();

        private static string GetDataFile()
        {
            return GEB7ServiceManager.SlnService.CurrentSln.GetDataPath();
        }

        public override XmlDocument GDoc()
        {
            if (_gdoc == null)
            {
                _gdoc = new XmlDocument();
                _gdoc.Load(GetDataFile());
            }
            return _gdoc;
        }

        public override XmlNode GNode()
        {
            if (_gnode == null)
            {
                _gnode = GDoc().SelectSingleNode("DALMELIO");
            }
            return _gnode;
        }

        public override XPathNavigator GNavigator()
        {
            if ((_gnavigator == null) && (GNode() != null))
            {
                _gnavigator = _gnode.CreateNavigator();
            }
            return _gnavigator;
        }

        public override ConcurrentDictionary<string, List<WeakReference>> ModelSet()
        {
            return _modelSet;
        }

        public override BaseDataModel GetNewModel(string path = null)
        {
            return new DataModel(path);
        }

        public override BaseDataModel GetNewModel(XmlNode node)
        {
            return new DataModel(node);
        }

        /// <summary>
        /// source is an XPath (relative to the root element, or absolute), or an XmlNode; null or
        /// nothing binds the root element. A node from another document is found in this one by
        /// its path. One parameter of type object keeps a call with a null literal unambiguous.
        /// </summary>
        public DataModel(object source = null) : base(source as string)
        {
            var node = source as XmlNode;
            if (node != null)
            {
                if (GDoc() == null || GDoc().Equals(node.OwnerDocument))
                    _node = node;
                else
                    _node = GDoc().SelectSingleNode(Util.Extensions.GetXPath(node));
                _navigator = _node.CreateNavigator();
                path = GetXMLAbsolutePath(_node);
            }
        }

        /// <summary>
        /// Reads Data.xml of the current solution again; does nothing when the file is absent.
        /// Cached models bound to the old document are dropped.
        /// </summary>
        public static void ReLoad()
        {
            if (!File.Exists(GetDataFile()))
            {
                return;
            }
            try
            {
                _gdoc = new XmlDocument();
                _gdoc.Load(GetDataFile());
                _gnode = _gdoc.SelectSingleNode("DALMELIO");
                _gnavigator = _gnode.CreateNavigator();
                _modelSet.Clear();
            }
            catch (Exception ex)
            {
                GEB7Logger.Error("ReLoad:" + ex.Message);
            }
        }
    }
}
