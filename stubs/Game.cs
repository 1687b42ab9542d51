// Stand-in for the game's code that the catalog touches: the Customization singleton with its option lists, and the Passport's
// option grid (PassportManager, PassportButton). Methods that Harmony patches are never inlined, so their patches always run.
using System; using System.Collections.Generic; using System.Runtime.CompilerServices; using TMPro; using UnityEngine; using UnityEngine.UI; using Zorro.Core;
namespace Zorro.Core { public class Singleton<T>:MonoBehaviour where T:Singleton<T> { public static T Instance{get;private set;} void Awake(){Instance=(T)this;} } }
public enum ACHIEVEMENTTYPE { None,Badge } public enum STEAMSTATTYPE { None,Stat }
public class CustomizationOption:ScriptableObject { public Customization.Type type; public Texture2D texture; public Color color; public ACHIEVEMENTTYPE requiredAchievement; public STEAMSTATTYPE requiredSteamStat;
 public bool IsLocked=>requiredAchievement!=ACHIEVEMENTTYPE.None||requiredSteamStat!=STEAMSTATTYPE.None;
}
public class Customization:Singleton<Customization> { public enum Type { Skin,Outfit } public CustomizationOption[] skins=new CustomizationOption[0],outfits=new CustomizationOption[0];
 public CustomizationOption[] GetList(Type type)=>type==Type.Outfit?outfits:skins;
}
public class PassportButton:MonoBehaviour { public Image border; public PassportManager manager; public CustomizationOption option;
 [MethodImpl(MethodImplOptions.NoInlining)] public void SetButton(CustomizationOption option){this.option=option;}
}
public class PassportManager:MonoBehaviour { public static PassportManager instance; public bool isOpen,testUnlockAll; public Customization.Type activeType; public PassportButton[] buttons=new PassportButton[0];
 public Color activeBorderColor=Color.white,inactiveBorderColor=new Color(0,0,0,1); public TextMeshProUGUI nameText; public readonly Dictionary<Customization.Type,CustomizationOption> worn=new Dictionary<Customization.Type,CustomizationOption>(); int page,buttonsPerPage;
 void Awake(){instance=this;}
 /// <summary>
 /// Fills the page's buttons from the active tab's list, read once; a tab change opens the page of the worn option.
 /// </summary>
 [MethodImpl(MethodImplOptions.NoInlining)] public void SetButtons(bool fromTabChange){ buttonsPerPage=buttons.Length; var list=Singleton<Customization>.Instance.GetList(activeType); int active=SetActiveButton(fromTabChange); if(fromTabChange)page=Math.Max(active,0)/buttonsPerPage;
  for(int i=0;i<buttons.Length;i++){ int index=page*buttonsPerPage+i; buttons[i].gameObject.SetActive(index<list.Length); if(index<list.Length)buttons[i].SetButton(list[index]); }
 }
 [MethodImpl(MethodImplOptions.NoInlining)] public int SetActiveButton(bool fromTabChange){ worn.TryGetValue(activeType,out var option); int index=Array.IndexOf(Singleton<Customization>.Instance.GetList(activeType),option),shown=fromTabChange&&index>=0?index/buttonsPerPage:page;
  for(int i=0;i<buttons.Length;i++)buttons[i].border.color=i+shown*buttonsPerPage==index?activeBorderColor:inactiveBorderColor; return index;
 }
 [MethodImpl(MethodImplOptions.NoInlining)] public void SetOption(CustomizationOption option){ if(option.IsLocked&&!testUnlockAll)return; worn[option.type]=option; SetButtons(false); }
}
