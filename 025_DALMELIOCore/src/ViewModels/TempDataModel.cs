/*
 * Backs a data model with an XML file in the system temp folder. The document, its DALMELIO root
 * node, a navigator and a registry of models are kept in static fields shared by every instance.
 * GDoc and GNode load on first call, while GNavigator is built only once the root node exists.
 * ReLoad replaces all of this from disk and empties the registry.
 */
using DALMELIO.Core.Util;
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.IO;
using System.Xml;
using System.Xml.XPath;

namespace DALMELIO.Core.ViewModels
{
    public class TempDataModel : BaseDataModel
    {
        static XmlDocument _gdoc = null;

        static String _path = null;

        static XmlNode _gnode = null;

        static XPathNavigator _gnavigator = null;

        /// <summary>
        /// Shared registry of weak-reference lists keyed by string; ModelSet returns it and ReLoad
        /// clears it.
        /// </summary>
        static ConcurrentDictionary<string, List<WeakReference>> _modelSet = new ConcurrentDictionary<string, List<WeakReference>>();
        private static string GetTempDataFile()
        {
            // Resolves to Data.xml under ZBTempFile/GEFile in the current user's temp path.
            return Path.Combine(Path.GetTempPath(), "ZBTempFile", "GEFile", "Data.xml");
        }
        public override XmlDocument GDoc()
        {
            if (_gdoc == null)
            {
                _gdoc = new XmlDocument();
                // XmlDocument.Load throws if the file is missing; unlike ReLoad, this path has no
                // existence check.
                _gdoc.Load(GetTempDataFile());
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
            // Returns null until GNode or ReLoad has set the root node.
            if ((_gnavigator == null) && (_gnode != null))
            {
                _gnavigator = _gnode.CreateNavigator();
            }

            return _gnavigator;
        }

        public override ConcurrentDictionary<string, List<WeakReference>> ModelSet()
        {
            return _modelSet;
        }

        /// <summary>
        /// Lets the base create further models of this same type.
        /// </summary>
        public override BaseDataModel GetNewModel(string path = null)
        {
            return new TempDataModel(path);
        }

        public override BaseDataModel GetNewModel(XmlNode node)
        {
            return new TempDataModel(node);
        }

        public TempDataModel(XmlNode node) : base(node)
        {

        }
        public TempDataModel(string path = null) : base(path)
        {

        }

        public static void ReLoad()
        {
            // With no file present, the current static document and registry are kept unchanged.
            if (!File.Exists(GetTempDataFile()))
            {
                return;
            }
            try
            {
                _gdoc = new XmlDocument();
                _gdoc.Load(GetTempDataFile());
                _gnode = _gdoc.SelectSingleNode("DALMELIO");
                // Throws when the file has no "DALMELIO" root; the catch below logs that.
                _gnavigator = _gnode.CreateNavigator();
                // Cleared only after the new root and navigator are in place, so registrations
                // made against the old document are dropped.
                _modelSet.Clear();
            }
            catch (Exception ex)
            {
                GEB7Logger.Error("ReLoad:" + ex.Message);
                return;
            }
        }
    }
}
