using System.IO; using BepInEx; using BepInEx.Configuration; using UnityEngine;
namespace PEAKSkinCatalog { [BepInPlugin(Guid,"PEAK Skin Catalog","1.0.0")][DefaultExecutionOrder(31000)] public sealed class CatalogPlugin:BaseUnityPlugin {
 public const string Guid="garbevex.peak.skin.catalog"; public static CatalogPlugin Instance{get;private set;} public SkinRegistry Registry{get;private set;} ConfigEntry<string> selected; ConfigEntry<bool> catalogEnabled; PassportSkinPicker picker;
 void Awake(){selected=Config.Bind("Appearance","SelectedSkinId","","Persistent skin ID; empty selects standard appearance. Missing skins fall back to standard until reinstalled."); catalogEnabled=Config.Bind("General","Enabled",true,"Enable the shared skin catalog in Passport clothing."); StartCatalog();}
 /// <summary>
 /// Returns early if Awake has not bound config yet, or a live registry exists. A second picker
 /// while one is installed would throw, since the picker allows only one instance.
 /// If the picker cannot patch the Passport, the new registry is disposed, so no half-started catalog stays live and OnEnable retries.
 /// </summary>
 void StartCatalog(){ if(selected==null||(Registry!=null&&!Registry.IsDisposed))return; Instance=this; Registry=new SkinRegistry(selected.Value,id=>{selected.Value=id;Config.Save();},m=>Logger.LogError(m)); Registry.Enabled=catalogEnabled.Value; try{picker=new PassportSkinPicker(Registry);}catch{Registry.Dispose();throw;} Logger.LogInfo("Shared skin catalog ready. Providers register by stable ID; no fixed skin count.");}
 void OnEnable(){StartCatalog();}
 /// <summary>
 /// Enabled is copied every frame, so config edits apply without a restart. The picker refreshes
 /// only while the Passport is open.
 /// </summary>
 void LateUpdate(){ if(Registry==null||Registry.IsDisposed)return; Registry.Enabled=catalogEnabled.Value; Registry.Tick(); var m=PassportManager.instance; if(m&&m.isOpen)picker.Refresh(m); }
 /// <summary>
 /// The registry is disposed first, so the active skin gets its deselect callback before the picker
 /// unpatches and redraws the grid.
 /// </summary>
 void OnDisable(){ if(Registry!=null)Registry.Dispose(); if(picker!=null){picker.Dispose();picker=null;}
 if(Instance==this)Instance=null; }
}}
