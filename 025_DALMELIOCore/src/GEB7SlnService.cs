/*
 * Keeps the open solution, a JSON template read from core/Config/Template.json, and a recently
 * used list stored as RecentlyUsedSln.xml beside the executable. OpenSln saves the current
 * solution, raises the closed event, starts a new GEB7Sln, moves its path to the front of the
 * list, sets the workbench title and rewrites the XML. SaveSln and SaveSlnAs save through the
 * solution object and then persist the list. The On… methods raise the matching events for
 * subscribers.
 */
using DALMELIO.Core.Controls.MessageBox;
using DALMELIO.Core.Util;
using Microsoft.Win32;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System;
using System.Collections.Generic;
using System.IO;
using System.Xml.Linq;

namespace DALMELIO.Core
{
	public class GEB7SlnService
	{

		public GEB7Sln CurrentSln {
            get { return _currentSln; }
		    set { _currentSln = value; }
		}

		/// <summary>
		/// 当前方案是否为清单方案
		/// </summary>
		public bool IsAnswerFile = false;

		public SlnEnum SlnType {
			get {
				// An empty option means 招标; any other text must be an exact SlnEnum member name,
				// or Enum.Parse throws.
				var slnType = GEB7ServiceManager.OptionsService.options.SlnType;
				if ( string.IsNullOrEmpty( slnType ) ) {
					return SlnEnum.招标;
				}
				return (SlnEnum)Enum.Parse( typeof( SlnEnum ), slnType );
			}
		}

		public JObject Template {
			get;
			set;
		}

		public event EventHandler SlnClosedHandler;
		public event EventHandler SlnOpenedHanlder;
		public event EventHandler SyncDataXmlHanlder;
		public event EventHandler ShowMessageHanlder;
		public event EventHandler WindowActivatedHanlder;
		/// <summary>
		/// 最近打开文件列表
		/// </summary>
		public List<Tuple<string,string>> RecentlyUsedSlns { get; private set; }

		public string ReName = "";
		private GEB7Sln _currentSln=new GEB7Sln();

		internal GEB7SlnService() {
			// The template is read outside the try below, so a missing or malformed Template.json
			// makes construction throw.
			string templateStr = File.ReadAllText( Path.Combine( GetCorePath(), "Config", "Template.json" ) );
			Template = JsonConvert.DeserializeObject<JObject>( templateStr );
			RecentlyUsedSlns = new List<Tuple<string, string>>(); 
			// A missing XML file or a missing attribute ends the load silently, keeping only
			// entries read so far; entries whose file no longer exists are dropped.
			try {
				XElement recentlyUsedSlnsElement = XElement.Load( Path.Combine( AppDomain.CurrentDomain.BaseDirectory, "RecentlyUsedSln.xml" ) );
				foreach ( XElement item in recentlyUsedSlnsElement.Elements( "RecentlyUsedSln" ) ) {
					if ( File.Exists( item.Attribute( "Path" ).Value ) ) {
						RecentlyUsedSlns.Add( new Tuple<string, string>( item.Attribute( "Path" ).Value ,item.Attribute("Type").Value) );
					}
				}
			}
			catch {
			}
		}

		public void InitDefaultRegion() {
			var regionlist = new List<string>();
			// A region counts as available when its registry value names an existing folder,
			// checked under the DALMELIO key first and then the fallback key.
			foreach ( JToken region in ( Template["regions"] as JArray ) ) {
				var regionname = region["name"].ToString();
				RegistryKey key = Registry.CurrentUser.OpenSubKey( @"SOFTWARE\DALMELIO\Template" );
				var TemplatePath = "";
				
				if ( key != null ) {
					TemplatePath = key.GetValue( regionname ).ToSafeString();
				}

				if ( !Directory.Exists( TemplatePath ) ) {
					// Fallback when the DALMELIO key gives no existing folder: bid solutions look
					// under GTB7, all others under GZB7.
					key = GEB7ServiceManager.SlnService.SlnType == SlnEnum.投标 ? Registry.CurrentUser.OpenSubKey( @"SOFTWARE\GTB7\Template" ) : Registry.CurrentUser.OpenSubKey( @"SOFTWARE\GZB7\Template" );
					if ( key != null ) {
						TemplatePath = key.GetValue( regionname ).ToSafeString();
					}
				}

				if (Directory.Exists(TemplatePath)) {
					regionlist.Add(region["name"].ToString());
				}
			}
			// Only one available region is taken as default; zero or several leave the current
			// Region unchanged.
			if (regionlist.Count == 1) {
				CurrentSln.Region = regionlist[0];
			} 
		}

		 
		public string GetCorePath() {
			return Path.Combine( AppDomain.CurrentDomain.BaseDirectory, "core" );
		}

		/// <summary>
		///  保存方案为方案名
		/// </summary>
		/// <param name="fullName">完全限定名</param>
		public void SaveSlnAs(string fullName) {
            if (CurrentSln == null) return;
			CurrentSln.FullName = fullName;
			CurrentSln.Save();
			SaveRecentlyUsedSlnList();
			GEB7ServiceManager.WorkBenchService.Title = CurrentSln.FullName;
		}

		public void Clear()
		{
			// The flag is cleared before the temp folder is deleted, so a second Clear returns at
			// once.
			if (!CurrentSln.IsInitialization) return;
			CurrentSln.IsInitialization = false;
			FileHelper.DelFolder(Path.Combine(Path.GetTempPath(), CurrentSln.WordDir));
		}

		/// <summary>
		/// 保存当前打开的方案
		/// </summary>
		public void SaveSln()
		{
		    if (!CurrentSln.IsInitialization) return;
			CurrentSln.Save();
			//判断最近使用文件列表是否保存过此方案路径
			int index = RecentlyUsedSlns.FindIndex( x => x.Item1.Equals( CurrentSln.FullName ) );
			if ( index != -1 ) {
				RecentlyUsedSlns.RemoveAt( index );
			}
			RecentlyUsedSlns.Insert( 0, new Tuple<string, string>( CurrentSln.FullName, SlnType.ToSafeString() ) );
			// Insert then trim keeps at most nine entries: nine entries become ten on insert, and
			// index 9 is removed, leaving nine.
			if ( RecentlyUsedSlns.Count >= 10 ) {
				RecentlyUsedSlns.RemoveAt( 9 );
			}
			SaveRecentlyUsedSlnList();
		}

		/// <summary>
		/// 打开指定路径的方案
		/// </summary>
		public void OpenSln( string fullPath, string srcName = null ) {
			if ( CurrentSln != null ) {
				// The outgoing solution is saved before the target path is checked, even when the
				// open then fails.
				CurrentSln.Save();
			}
			// A srcName lets opening go ahead when fullPath does not exist yet.
			if ( !File.Exists( fullPath ) && string.IsNullOrEmpty( srcName ) ) {
				MessageInfo.ShowWarningInfo( "文件不存在" );
				//判断最近使用文件列表是否保存过此方案路径
				int i = RecentlyUsedSlns.FindIndex( x => x.Item1.Equals( fullPath ) );
				if ( i != -1 ) {
					RecentlyUsedSlns.RemoveAt( i );
				}
				return;
			}
			if ( CurrentSln != null ) {
				// Raising the closed event also closes every document and writes the recent list.
				OnSlnClosed( null, null );
			}
			CurrentSln = new GEB7Sln();
			CurrentSln.InitSln( fullPath, srcName );
			//判断最近使用文件列表是否保存过此方案路径
			int index = RecentlyUsedSlns.FindIndex( x => x.Item1.Equals( CurrentSln.FullName ) );
			if ( index != -1 ) {
				RecentlyUsedSlns.RemoveAt( index );
			}
			// The stored type comes from the current option, not from the opened file.
			RecentlyUsedSlns.Insert( 0, new Tuple<string, string>( CurrentSln.FullName, SlnType.ToSafeString() ) );
			if ( RecentlyUsedSlns.Count >= 10 ) {
				RecentlyUsedSlns.RemoveAt( 9 );
			}
			GEB7ServiceManager.WorkBenchService.Title = CurrentSln.FullName;
			SaveRecentlyUsedSlnList();
		}

		public void CloseAndSaveCurrentSln() {
			if ( CurrentSln != null ) {
				CurrentSln.Save();
				// CurrentSln stays null until OpenSln assigns a new solution.
				CurrentSln = null;
			}
		}

		public void SaveRecentlyUsedSlnList() {
			var element = new XElement( "RecentlyUsedSlns" );
			foreach ( var item in RecentlyUsedSlns ) {
				element.Add( new XElement( "RecentlyUsedSln", new XAttribute( "Path", item.Item1 ), new XAttribute("Type", item.Item2)  ) );
			}
			// Rewrites the whole file with the element and attribute names the constructor reads.
			element.Save( Path.Combine( AppDomain.CurrentDomain.BaseDirectory, "RecentlyUsedSln.xml" ));
		}

		public void OnSlnOpened( object sender, EventArgs e ) {
			if ( SlnOpenedHanlder != null ) {
				SlnOpenedHanlder( sender, e );
			}
		}

		public void OnSyncDataXml( object sender, EventArgs e ) {
			if ( SyncDataXmlHanlder != null ) {
				SyncDataXmlHanlder( sender, e );
			}
		}

		public void ShowMessageOnStart( object sender, EventArgs e ) {
			if ( ShowMessageHanlder != null ) {
				ShowMessageHanlder( sender, e );
			}
		}

		public void WindowActivated( object sender, EventArgs e ) {
			if ( WindowActivatedHanlder != null ) {
				WindowActivatedHanlder( sender, e );
			}
		}

		public void OnSlnClosed( object sender, EventArgs e ) {
			if ( SlnClosedHandler != null ) {
				SlnClosedHandler( sender, e );
			}
			// Documents are closed after subscribers have handled the closed event.
			DocumentHelper.CloseAllFile();
			SaveRecentlyUsedSlnList();
		}
	}
}
