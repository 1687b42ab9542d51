/*
 * Keeps provider-registered skins keyed by ID, decides which are visible and keeps the active one
 * in step with the requested ID. Register builds a thumbnail and an Outfit option for each entry.
 * Tick rechecks availability, then calls SelectionChanged(false) on the old entry before
 * SelectionChanged(true) on the new one. Revision rises on each change, and the picker compares it
 * to decide when to redraw. Select persists the requested ID through a callback.
 */
using System; using System.Collections.Generic; using System.Linq; using UnityEngine;
namespace PEAKSkinCatalog { public sealed class SkinRegistration:IDisposable {
 /// <summary>
 /// Faulted is set when activation throws, and it keeps the entry hidden from then on.
 /// </summary>
 internal SkinRegistry Registry; internal readonly Func<bool> Available; internal readonly Action<bool> SelectionChanged; internal Texture2D Icon; internal bool Visible,Faulted;
 public string Id{get;internal set;} public string Name{get;internal set;} public CustomizationOption Option{get;internal set;} public bool IsSelected{get;internal set;} public bool IsDisposed=>Registry==null||Registry.IsDisposed;
 internal SkinRegistration(Func<bool> available,Action<bool> changed){Available=available;SelectionChanged=changed;}
 public void Dispose(){if(Registry!=null)Registry.Remove(this);}
}
public sealed class SkinRegistry:IDisposable {
 /// <summary>
 /// Ordinal sorting keeps skin order, and therefore button positions, independent of registration
 /// order. owned keeps removed entries too, so Dispose still destroys their assets.
 /// </summary>
 readonly SortedDictionary<string,SkinRegistration> entries=new SortedDictionary<string,SkinRegistration>(StringComparer.Ordinal); readonly List<SkinRegistration> owned=new List<SkinRegistration>();
 /// <summary>
 /// Each distinct message is passed to the error callback once.
 /// </summary>
 readonly Action<string> persist,error; readonly HashSet<string> reported=new HashSet<string>(); SkinRegistration active;
 public string RequestedId{get;private set;} public string ActiveId=>active==null?"":active.Id; public bool IsDisposed{get;private set;} public int Revision{get;private set;}
 public bool Enabled=true;
 public SkinRegistry(string selectedId,Action<string> persist,Action<string> error){RequestedId=selectedId??"";this.persist=persist??(_=>{});this.error=error??(_=>{});}
 public SkinRegistration Register(string id,string name,byte[] iconPng,Func<bool> available,Action<bool> changed){
  if(IsDisposed)throw new ObjectDisposedException(nameof(SkinRegistry)); if(string.IsNullOrWhiteSpace(id)||id.Any(c=>!char.IsLetterOrDigit(c)&&c!='.'&&c!='_'&&c!='-'))throw new ArgumentException("Use a stable nonempty skin ID containing letters, digits, dot, underscore or hyphen.");
  if(entries.ContainsKey(id))throw new ArgumentException("Duplicate skin ID: "+id); if(string.IsNullOrWhiteSpace(name)||available==null||changed==null)throw new ArgumentException("Skin name and callbacks required");
  // LoadImage replaces the 2x2 placeholder with the PNG's size. If it fails, or any later step
  // throws, the catch destroys the created objects and detaches the entry before rethrowing.
  var entry=new SkinRegistration(available,changed){Registry=this,Id=id,Name=name}; try{entry.Icon=new Texture2D(2,2,TextureFormat.RGBA32,false); if(iconPng==null||!ImageConversion.LoadImage(entry.Icon,iconPng,true))throw new ArgumentException("Invalid PNG for "+id);entry.Icon.name=name+" thumbnail";
   entry.Option=ScriptableObject.CreateInstance<CustomizationOption>();entry.Option.name=name;entry.Option.type=Customization.Type.Outfit;entry.Option.texture=entry.Icon;entry.Option.color=Color.white;entry.Option.requiredAchievement=ACHIEVEMENTTYPE.None;entry.Option.requiredSteamStat=STEAMSTATTYPE.None;
   // The provider starts deselected. Tick can activate the new entry at once if RequestedId
   // already names it, for example an ID persisted from config.
   changed(false);entries.Add(id,entry);owned.Add(entry);Revision++;Tick();return entry;
  }catch{Destroy(entry.Option);Destroy(entry.Icon);entry.Registry=null;throw;}
 }
 public SkinRegistration[] VisibleEntries=>entries.Values.Where(e=>e.Visible).ToArray();
 public bool IsCustomOption(CustomizationOption option)=>option&&owned.Any(e=>e.Option==option);
 public void SelectOption(CustomizationOption option){var entry=entries.Values.FirstOrDefault(e=>e.Option==option&&e.Visible);if(entry!=null)Select(entry.Id);}
 public void Select(string id){
  // An empty ID means standard appearance and is always accepted.
  if(IsDisposed)throw new ObjectDisposedException(nameof(SkinRegistry));id=id??"";if(id!=""&&(!entries.ContainsKey(id)||!entries[id].Visible))throw new ArgumentException("Skin unavailable: "+id);
  if(RequestedId!=id){RequestedId=id;persist(id);Revision++;} Tick();
 }
 public void Tick(){
  // An availability callback that throws leaves the entry hidden and reports the error. Setting
  // Enabled to false hides every entry.
  if(IsDisposed)return;foreach(var entry in entries.Values){bool visible=false;try{visible=Enabled&&!entry.Faulted&&entry.Available();}catch(Exception ex){Report(entry.Id+": availability: "+ex.Message);}if(visible!=entry.Visible){entry.Visible=visible;Revision++;}}
  // A missing or hidden requested entry yields null, so the active skin is released and standard
  // appearance returns. If release fails, nothing new activates and the next Tick retries.
  entries.TryGetValue(RequestedId,out var wanted);if(wanted!=null&&!wanted.Visible)wanted=null;if(active==wanted)return;if(!Release())return;if(wanted==null)return;active=wanted;wanted.IsSelected=true;
  // Release calls SelectionChanged(false) on the failed entry so the provider can undo a partial
  // activation.
  try{wanted.SelectionChanged(true);Revision++;}catch(Exception ex){wanted.Faulted=true;wanted.Visible=false;Revision++;Report(wanted.Id+": activation: "+ex.Message);Release();}
 }
 /// <summary>
 /// If cleanup throws, the old entry stays active with IsSelected restored.
 /// </summary>
 bool Release(){if(active==null)return true;var old=active;old.IsSelected=false;try{old.SelectionChanged(false);active=null;Revision++;return true;}catch(Exception ex){old.IsSelected=true;Report(old.Id+": cleanup: "+ex.Message);return false;}}
 /// <summary>
 /// An active entry whose release throws stays registered.
 /// </summary>
 internal void Remove(SkinRegistration entry){if(entry.Registry!=this)return;if(active==entry&&!Release())return;entries.Remove(entry.Id);entry.Visible=false;entry.Registry=null;Revision++;}
 void Report(string message){if(reported.Add(message))error(message);}
 static void Destroy(UnityEngine.Object value){if(!value)return;if(Application.isPlaying)UnityEngine.Object.Destroy(value);else UnityEngine.Object.DestroyImmediate(value);}
 /// <summary>
 /// Disposal proceeds even if the release fails, and it destroys the assets of every entry ever
 /// registered.
 /// </summary>
 public void Dispose(){if(IsDisposed)return;Release();IsDisposed=true;foreach(var entry in owned){entry.IsSelected=false;entry.Registry=null;Destroy(entry.Option);Destroy(entry.Icon);}entries.Clear();owned.Clear();Revision++;}
}}
