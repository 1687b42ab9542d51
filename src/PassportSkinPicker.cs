/*
 * Adds registry skins to the game's Passport clothing screen as extra Outfit options placed after
 * the game's own list. A transpiler swaps the single Customization.GetList call in SetButtons for
 * GetPassportOptions, which appends each visible registry entry's option. Prefixes handle
 * highlighting and choosing those options, and a postfix puts a name plate on custom buttons. The
 * static current field links these Harmony hooks to the one live picker. Refresh rebuilds the grid
 * only when something changed, and Dispose unpatches and removes the plates.
 */
using System; using System.Collections.Generic; using System.Linq; using System.Reflection; using System.Reflection.Emit; using HarmonyLib; using TMPro; using Zorro.Core; using UnityEngine; using UnityEngine.UI;
namespace PEAKSkinCatalog { public sealed class PassportSkinPicker:IDisposable {
 /// <summary>
 /// Each hook reads current, and falls back to the game's own behaviour while it is null.
 /// </summary>
 static PassportSkinPicker current; SkinRegistry registry; Harmony harmony; PassportManager lastManager;
 /// <summary>
 /// Starting both values at -1 makes the first Refresh always rebuild the grid.
 /// </summary>
 readonly Dictionary<PassportButton,GameObject> labels=new Dictionary<PassportButton,GameObject>(); int lastRevision=-1,lastCount=-1;
 public PassportSkinPicker(SkinRegistry registry){
  if(current!=null)throw new InvalidOperationException("Only one shared Passport catalog may be installed");
  // If a later patch fails, the catch calls Dispose, which clears current and removes the patches
  // already applied before rethrowing.
  this.registry=registry;harmony=new Harmony("garbevex.peak.skin.catalog.passport");current=this;try{
   harmony.Patch(AccessTools.Method(typeof(PassportManager),"SetButtons"),null,null,Patch("GridListTranspiler"));
   harmony.Patch(AccessTools.Method(typeof(PassportManager),"SetActiveButton"),Patch("ActivePrefix"));
   harmony.Patch(AccessTools.Method(typeof(PassportManager),"SetOption"),Patch("OptionPrefix"));
   harmony.Patch(AccessTools.Method(typeof(PassportButton),"SetButton"),null,Patch("ButtonPostfix"));
  }catch{Dispose();throw;}
 }
 static HarmonyMethod Patch(string name){return new HarmonyMethod(typeof(PassportSkinPicker),name);}
 static IEnumerable<CodeInstruction> GridListTranspiler(IEnumerable<CodeInstruction> instructions){
  var original=AccessTools.Method(typeof(Customization),"GetList");
  var replacement=AccessTools.Method(typeof(PassportSkinPicker),"GetPassportOptions");int count=0;
  // Rewriting the call as a static Call works because the Customization instance already on the
  // stack becomes GetPassportOptions' first argument.
  foreach(var instruction in instructions){ if(instruction.Calls(original)){instruction.opcode=OpCodes.Call;instruction.operand=replacement;count++;}yield return instruction;}
  // This check runs only after every instruction has been yielded. A grid with zero or several
  // GetList calls makes the patch throw instead of being half applied.
  if(count!=1)throw new InvalidOperationException("Unsupported Passport grid: expected exactly one GetList call; found "+count);
 }
 static CustomizationOption[] GetPassportOptions(Customization customization,Customization.Type type){
  var vanilla=customization.GetList(type); if(current==null||type!=Customization.Type.Outfit)return vanilla;
  // With 10 game outfits and 3 visible skins, the result has 13 items, and the skins sit at
  // indices 10 to 12.
  var entries=current.registry.VisibleEntries; if(entries.Length==0)return vanilla; var combined=new CustomizationOption[vanilla.Length+entries.Length]; Array.Copy(vanilla,combined,vanilla.Length);
  for(int i=0;i<entries.Length;i++)combined[vanilla.Length+i]=entries[i].Option; return combined;
 }
 static bool ActivePrefix(PassportManager __instance,bool fromTabChange,int ___page,int ___buttonsPerPage,ref int __result){
  if(current==null||__instance.activeType!=Customization.Type.Outfit)return true; int selected=Array.FindIndex(current.registry.VisibleEntries,e=>e.IsSelected); if(selected<0)return true;
  // The index is the game's outfit count plus the position among visible entries. With 10 outfits,
  // the selected skin second among visible entries and 8 buttons per page, __result is 11. A tab
  // change jumps to page 1, where button 3 is highlighted.
  __result=Singleton<Customization>.Instance.GetList(Customization.Type.Outfit).Length+selected; int page=fromTabChange?__result/___buttonsPerPage:___page;
  // Returning false skips the game's SetActiveButton, so it does not overwrite this highlight.
  for(int i=0;i<__instance.buttons.Length;i++)__instance.buttons[i].border.color=i+page*___buttonsPerPage==__result?__instance.activeBorderColor:__instance.inactiveBorderColor;return false;
 }
 static bool OptionPrefix(PassportManager __instance,CustomizationOption option){
  if(current==null)return true;
  // A custom option is selected in the registry and the buttons are redrawn. The game's SetOption
  // is skipped, so it never applies the placeholder option.
  if(current.registry.IsCustomOption(option)){current.registry.SelectOption(option);__instance.SetButtons(false);return false;}
  // Choosing a usable game outfit clears the custom selection, then lets the game apply it.
  if(option&&option.type==Customization.Type.Outfit&&(!option.IsLocked||__instance.testUnlockAll))current.registry.Select("");return true;
 }
 static void ButtonPostfix(PassportButton __instance,CustomizationOption option){
  // Buttons showing a game option match no entry. Any plate they still carry is hidden below.
  var self=current; if(self==null)return; var entry=self.registry.VisibleEntries.FirstOrDefault(e=>e.Option==option); bool custom=entry!=null;
  if(self.labels.TryGetValue(__instance,out GameObject label)&&label){label.SetActive(custom);if(custom)label.GetComponentInChildren<TextMeshProUGUI>(true).text=entry.Name;return;}
  if(!custom)return; label=new GameObject("__PEAKSkinCatalog_Label",typeof(RectTransform),typeof(Image)); label.layer=__instance.gameObject.layer;
  // The plate spans the full width along the button's bottom edge and is 15 units tall.
  var plate=(RectTransform)label.transform; plate.SetParent(__instance.transform,false);plate.anchorMin=Vector2.zero;plate.anchorMax=new Vector2(1,0);plate.pivot=new Vector2(.5f,0);plate.anchoredPosition=Vector2.zero;plate.sizeDelta=new Vector2(0,15);
  // Turning raycasting off keeps the plate from swallowing clicks meant for the button.
  Image plateImage=label.GetComponent<Image>();plateImage.color=new Color(.08f,.07f,.06f,.85f);plateImage.raycastTarget=false;
  var textObject=new GameObject("Text",typeof(RectTransform),typeof(TextMeshProUGUI)){layer=label.layer};var text=(RectTransform)textObject.transform;text.SetParent(plate,false);text.anchorMin=Vector2.zero;text.anchorMax=Vector2.one;text.offsetMin=text.offsetMax=Vector2.zero;
  TextMeshProUGUI textComponent=textObject.GetComponent<TextMeshProUGUI>();PassportManager manager=__instance.manager;if(manager.nameText&&manager.nameText.font)textComponent.font=manager.nameText.font;textComponent.text=entry.Name;textComponent.fontSize=12;textComponent.alignment=TextAlignmentOptions.Center;textComponent.color=Color.white;textComponent.raycastTarget=false;
  self.labels[__instance]=label;
 }
 public void Refresh(PassportManager manager){
  if(!manager||!manager.isOpen)return; int vanillaCount=Singleton<Customization>.Instance.GetList(Customization.Type.Outfit).Length;
  // The grid is rebuilt only when the manager, the registry revision or the game's outfit count
  // changes.
  if(lastManager==manager&&lastRevision==registry.Revision&&lastCount==vanillaCount)return;lastManager=manager;lastRevision=registry.Revision;lastCount=vanillaCount;
  // Plates whose buttons Unity has destroyed are removed from the map.
  manager.SetButtons(true); foreach(var key in labels.Keys.Where(k=>!k).ToArray())labels.Remove(key);
 }
 /// <summary>
 /// The open Passport is redrawn after unpatching so that the custom options disappear from it.
 /// </summary>
 public void Dispose(){if(ReferenceEquals(current,this))current=null;harmony.UnpatchSelf();foreach(var label in labels.Values){if(label){label.SetActive(false);if(Application.isPlaying)UnityEngine.Object.Destroy(label);else UnityEngine.Object.DestroyImmediate(label);}}labels.Clear();if(lastManager&&lastManager.isOpen)lastManager.SetButtons(true);lastManager=null;}
}}
