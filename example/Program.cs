// Stand-in for the game and its mod loader, and for one provider mod: it builds a Passport with three outfits (the last locked),
// loads the catalog as the loader does, registers each image named on the command line as a skin, then clicks the buttons whose
// numbers are typed, one a line. The config file is written to BepInEx/config under the current folder.
using System; using System.IO; using System.Linq; using PEAKSkinCatalog; using TMPro; using UnityEngine; using UnityEngine.UI;
Application.isPlaying=true; var game=new GameObject("Game"); var customization=game.AddComponent<Customization>(); var passport=game.AddComponent<PassportManager>();
customization.outfits=new[]{"Plain","Hiker","Gold"}.Select(name=>{var o=ScriptableObject.CreateInstance<CustomizationOption>();o.name=name;o.type=Customization.Type.Outfit;return o;}).ToArray(); customization.outfits[2].requiredAchievement=ACHIEVEMENTTYPE.Badge;
passport.buttons=Enumerable.Range(1,8).Select(i=>{var b=new GameObject("Button "+i).AddComponent<PassportButton>();b.border=b.gameObject.AddComponent<Image>();b.manager=passport;return b;}).ToArray(); passport.worn[Customization.Type.Outfit]=customization.outfits[0];
var plugin=new GameObject("Plugin").AddComponent<CatalogPlugin>();
// As a provider mod: the ID and name come from the file name, and a refused image does not stop the others.
foreach(var path in args){ var id=Path.GetFileNameWithoutExtension(path); try{CatalogPlugin.Instance.Registry.Register(id,id,File.ReadAllBytes(path),()=>true,on=>Console.WriteLine((on?"Put on ":"Took off ")+id));}catch(Exception ex){Console.WriteLine(ex.Message);} }
passport.isOpen=true; passport.activeType=Customization.Type.Outfit; Frame();
for(string line;(line=Console.ReadLine())!=null;){ if(!int.TryParse(line,out int n)||n<1||n>8||!passport.buttons[n-1].gameObject.activeSelf){Console.WriteLine("Type the number of a shown button.");continue;} passport.SetOption(passport.buttons[n-1].option); Frame(); }
plugin.enabled=false; Print();
void Frame(){ plugin.gameObject.SendMessage("LateUpdate"); Print(); }
/// <summary>
/// One line a shown button: its option, its name label where one shows, and whether its border is marked.
/// </summary>
void Print(){ foreach(var b in passport.buttons.Where(b=>b.gameObject.activeSelf)){ var label=b.gameObject.GetComponentInChildren<TextMeshProUGUI>(false); Console.WriteLine(b.gameObject.name+": "+b.option.name+(b.option.IsLocked?" (locked)":"")+(label?", label \""+label.text+"\"":"")+(b.border.color==passport.activeBorderColor?", marked":"")); } Console.WriteLine(); }
