// Stand-in for the BepInEx mod loader: the plugin attribute, the base class with its logger (to the console) and its config file,
// read by Bind from `[Section]` and `Key = value` lines and written back by Save.
using System; using System.Collections.Generic; using System.Globalization; using System.IO; using System.Linq; using System.Reflection; using BepInEx.Configuration; using BepInEx.Logging;
namespace BepInEx {
[AttributeUsage(AttributeTargets.Class)] public sealed class BepInPlugin:Attribute { public readonly string GUID; public BepInPlugin(string guid,string name,string version){GUID=guid;} }
/// <summary>
/// The folder of the plugins' config files is a setting, so tests and tries use a folder of their own.
/// </summary>
public static class Paths { public static string ConfigPath=Path.Combine("BepInEx","config"); }
public abstract class BaseUnityPlugin:UnityEngine.MonoBehaviour { protected ManualLogSource Logger{get;} public ConfigFile Config{get;}
 protected BaseUnityPlugin(){ var guid=GetType().GetCustomAttribute<BepInPlugin>().GUID; Logger=new ManualLogSource(guid); Config=new ConfigFile(Path.Combine(Paths.ConfigPath,guid+".cfg")); }
}}
namespace BepInEx.Logging { public sealed class ManualLogSource { readonly string source; public ManualLogSource(string source){this.source=source;}
 public void LogInfo(object message)=>Console.WriteLine("[Info   :"+source+"] "+message); public void LogError(object message)=>Console.WriteLine("[Error  :"+source+"] "+message);
}}
namespace BepInEx.Configuration {
public abstract class ConfigEntryBase { public string Section,Key,Description; internal abstract object BoxedValue{get;} }
public sealed class ConfigEntry<T>:ConfigEntryBase { public T Value{get;set;} internal override object BoxedValue=>Value; }
public sealed class ConfigFile { readonly string path; readonly Dictionary<(string,string),string> saved=new Dictionary<(string,string),string>(); readonly Dictionary<(string,string),ConfigEntryBase> entries=new Dictionary<(string,string),ConfigEntryBase>();
 public ConfigFile(string path){ this.path=path; if(!File.Exists(path))return; string section="";
  foreach(var line in File.ReadAllLines(path).Select(l=>l.Trim())){ int equals=line.IndexOf('='); if(line.StartsWith("[")&&line.EndsWith("]"))section=line[1..^1]; else if(equals>0&&line[0]!='#')saved[(section,line[..equals].Trim())]=line[(equals+1)..].Trim(); }
 }
 /// <summary>
 /// The same key gives the same entry; a new one takes the file's value, else the default, and is written to the file at once.
 /// </summary>
 public ConfigEntry<T> Bind<T>(string section,string key,T defaultValue,string description=null){ if(entries.TryGetValue((section,key),out var known))return (ConfigEntry<T>)known;
  var entry=new ConfigEntry<T>{Section=section,Key=key,Description=description,Value=saved.TryGetValue((section,key),out var text)?(T)Convert.ChangeType(text,typeof(T),CultureInfo.InvariantCulture):defaultValue}; entries[(section,key)]=entry; Save(); return entry;
 }
 public void Save(){ var lines=new List<string>(); foreach(var group in entries.Values.GroupBy(e=>e.Section)){ lines.Add("["+group.Key+"]"); foreach(var e in group){ if(e.Description!=null)lines.Add("## "+e.Description); lines.Add(e.Key+" = "+Convert.ToString(e.BoxedValue,CultureInfo.InvariantCulture)); } lines.Add(""); }
  Directory.CreateDirectory(Path.GetDirectoryName(Path.GetFullPath(path))); File.WriteAllLines(path,lines); }
}}
