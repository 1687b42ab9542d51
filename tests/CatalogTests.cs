using System; using System.Collections.Generic; using System.IO; using System.Linq; using System.Reflection.Emit; using System.Text.RegularExpressions; using BepInEx; using HarmonyLib; using PEAKSkinCatalog; using TMPro; using UnityEngine; using UnityEngine.UI; using Xunit;
// The Harmony patches are static and only one picker may be installed, so tests run one at a time.
[assembly: CollectionBehavior(DisableTestParallelization=true)]
/// <summary>
/// Each test loads the plug-in as the loader does, on the stand-in game with a config folder of its own, and disables it at the end.
/// </summary>
public sealed class CatalogTests:IDisposable {
 /// <summary>
 /// Image bytes given to every registration; the tests expect Register to accept them, while three
 /// arbitrary bytes are refused.
 /// </summary>
 static readonly byte[] Png=Convert.FromBase64String("iVBORw0KGgoAAAANSUhEUgAAAAEAAAABCAYAAAAfFcSJAAAADUlEQVR42mP8z8BQDwAEhQGAhKmMIQAAAABJRU5ErkJggg==");
 /// <summary>
 /// xUnit makes a new instance for each test, so each test gets its own folder, log and calls list;
 /// calls holds one "id on" or "id off" entry each time a default changed callback runs.
 /// </summary>
 readonly string folder=Directory.CreateTempSubdirectory().FullName; readonly StringWriter log=new StringWriter(); readonly List<string> calls=new List<string>(); Customization game; PassportManager passport; CatalogPlugin plugin;
 /// <summary>
 /// Registry goes through the static CatalogPlugin.Instance, which the disabling test shows is null
 /// while the plug-in is off, so it names the current plug-in's registry.
 /// </summary>
 string ConfigText=>File.ReadAllText(Path.Combine(folder,CatalogPlugin.Guid+".cfg")); SkinRegistry Registry=>CatalogPlugin.Instance.Registry;
 /// <summary>
 /// ConfigPath must be set before Start, because the BaseUnityPlugin constructor builds the config
 /// file path when AddComponent creates the plug-in.
 /// </summary>
 public CatalogTests(){ Paths.ConfigPath=folder; Console.SetOut(log); Application.isPlaying=true; }
 /// <summary>
 /// The bool conversion is false when Start never ran or the plug-in was destroyed, so only a live
 /// plug-in gets its OnDisable.
 /// </summary>
 public void Dispose(){ if(plugin)plugin.enabled=false; Directory.Delete(folder,true); }
 /// <summary>
 /// With the default of 3 vanilla outfits and 8 buttons, everything fits on one page; 10 outfits
 /// push registered skins onto a second page. The plug-in is added last, after the game and the
 /// Passport are built, because AddComponent runs its Awake and OnEnable at once.
 /// </summary>
 void Start(int vanilla=3){ var host=new GameObject("Game"); game=host.AddComponent<Customization>(); passport=host.AddComponent<PassportManager>();
  game.outfits=Enumerable.Range(0,vanilla).Select(i=>Option("Outfit"+i,Customization.Type.Outfit)).ToArray(); game.skins=Enumerable.Range(0,4).Select(i=>Option("Skin"+i,Customization.Type.Skin)).ToArray();
  passport.buttons=Enumerable.Range(0,8).Select(i=>{var b=new GameObject("Button").AddComponent<PassportButton>();b.border=b.gameObject.AddComponent<Image>();b.manager=passport;return b;}).ToArray();
  passport.isOpen=true; passport.activeType=Customization.Type.Outfit; plugin=new GameObject("Plugin").AddComponent<CatalogPlugin>();
 }
 static CustomizationOption Option(string name,Customization.Type type){ var o=ScriptableObject.CreateInstance<CustomizationOption>(); o.name=name; o.type=type; return o; }
 /// <summary>
 /// The display name is the ID upper-cased, so Add("red") shows as RED, both as option name and
 /// label. By default the skin is always available and its changed callback records into calls.
 /// </summary>
 SkinRegistration Add(string id,Func<bool> available=null,Action<bool> changed=null)=>Registry.Register(id,id.ToUpperInvariant(),Png,available??(()=>true),changed??(on=>calls.Add(id+(on?" on":" off"))));
 /// <summary>
 /// SendMessage skips disabled behaviours, so a frame does nothing for a disabled plug-in.
 /// </summary>
 void Frame()=>plugin.gameObject.SendMessage("LateUpdate");
 /// <summary>
 /// The shown buttons: option name, then the label's text where one shows, then * where the border is marked.
 /// </summary>
 string Grid()=>string.Join(" ",passport.buttons.Where(b=>b.gameObject.activeSelf).Select(b=>{var label=b.gameObject.GetComponentInChildren<TextMeshProUGUI>(false);return b.option.name+(label?"|"+label.text:"")+(b.border.color==passport.activeBorderColor?"*":"");}));
 /// <summary>
 /// Clicks like the player: the first shown button whose option has this name is passed to
 /// SetOption. If none shows, First throws.
 /// </summary>
 void Click(string name)=>passport.SetOption(passport.buttons.First(b=>b.gameObject.activeSelf&&b.option.name==name).option);

 [Fact] public void StartBindsConfigInstallsPickerAndListsRegisteredSkin(){
  Start(); Add("red"); Frame();
  // Bind writes each new entry to the file at once, so both settings appear after Start, before
  // anything is chosen.
  Assert.Same(plugin,CatalogPlugin.Instance); Assert.Matches(@"(?s)\[Appearance\].*SelectedSkinId = \n.*\[General\].*Enabled = True",ConfigText);
  Assert.Contains("Shared skin catalog ready",log.ToString()); Assert.Equal("Outfit0 Outfit1 Outfit2 RED|RED",Grid());
  // A game update that the grid patch refuses leaves no half-started catalog behind, and enabling the plug-in again retries.
  plugin.enabled=false; var update=new Harmony("test.game.update"); update.Patch(AccessTools.Method(typeof(PassportManager),"SetButtons"),transpiler:new HarmonyMethod(typeof(CatalogTests),nameof(UpdatedGrid)));
  // The enabled setter stores true before OnEnable runs, and Call rethrows the plug-in's own
  // exception unwrapped. The frame afterwards must not fail, and the finally removes the
  // conflicting patch so later tests see the stock SetButtons.
  try{ Assert.ThrowsAny<Exception>(()=>plugin.enabled=true); Frame(); }finally{ update.UnpatchSelf(); }
  // enabled already reads true after the failed attempt, so it must go false before true to run
  // OnEnable again. Only BLUE shows afterwards, so red's registration did not carry over into the
  // restarted catalog.
  plugin.enabled=false; plugin.enabled=true; Add("blue"); Frame(); Assert.Equal("Outfit0 Outfit1 Outfit2 BLUE|BLUE",Grid());
 }
 /// <summary>
 /// Stands for a game update whose SetButtons reads the outfit list twice.
 /// </summary>
 static IEnumerable<CodeInstruction> UpdatedGrid(IEnumerable<CodeInstruction> code)=>new[]{new CodeInstruction(OpCodes.Call,AccessTools.PropertyGetter(typeof(Zorro.Core.Singleton<Customization>),"Instance")),new CodeInstruction(OpCodes.Ldc_I4_1),new CodeInstruction(OpCodes.Callvirt,AccessTools.Method(typeof(Customization),"GetList")),new CodeInstruction(OpCodes.Pop)}.Concat(code);
 [Fact] public void RegisterRefusesBadInputAndLeavesNothingRegistered(){
  Start(); Add("a.b_c-1");
  // Dots, underscores, hyphens and digits are accepted in an ID. An empty ID, one with a space and
  // one already taken are refused.
  foreach(var id in new[]{"","a b","a.b_c-1"})Assert.Throws<ArgumentException>(()=>Add(id));
  // A blank name, a null availability callback and data that does not decode as an image are each
  // refused.
  Assert.Throws<ArgumentException>(()=>Registry.Register("x"," ",Png,()=>true,_=>{})); Assert.Throws<ArgumentException>(()=>Registry.Register("x","X",Png,null,_=>{})); Assert.Throws<ArgumentException>(()=>Registry.Register("x","X",new byte[]{1,2,3},()=>true,_=>{}));
  // An exception from the changed callback during registration reaches the caller.
  Assert.Throws<InvalidOperationException>(()=>Add("x",changed:_=>throw new InvalidOperationException()));
  // The successful registration called changed(false) once, and none of the refused ones left an
  // entry.
  Assert.Equal(new[]{"a.b_c-1 off"},calls); Assert.Equal(new[]{"a.b_c-1"},Registry.VisibleEntries.Select(e=>e.Id)); Add("x"); // a refused ID stays free
 }
 [Fact] public void OutfitGridShowsSkinsByIdAfterVanillaWithLabelsAndRedrawsOnChange(){
  // Skins are ordered by ID, not by registration order: zeta then alpha shows ALPHA before ZETA,
  // after all vanilla outfits.
  Start(); Add("zeta"); Add("alpha"); Frame(); Assert.Equal("Outfit0 Outfit1 Outfit2 ALPHA|ALPHA ZETA|ZETA",Grid());
  // A skin registered later is slotted into ID order on the next frame.
  Add("mid"); Frame(); Assert.Equal("Outfit0 Outfit1 Outfit2 ALPHA|ALPHA MID|MID ZETA|ZETA",Grid());
  // Another tab keeps its own list, and the button that showed a skin hides its label.
  passport.activeType=Customization.Type.Skin; passport.SetButtons(true); Assert.Equal("Skin0 Skin1 Skin2 Skin3",Grid());
 }
 [Fact] public void ClickingSkinWearsItMarksItAndSavesIt(){
  Start(); Add("blue"); Add("red"); Frame(); Click("BLUE");
  // The asterisk marks the worn skin's border, and the choice is saved by ID, not by name.
  Assert.Equal("Outfit0 Outfit1 Outfit2 BLUE|BLUE* RED|RED",Grid()); Assert.Contains("SelectedSkinId = blue",ConfigText);
  // The first two entries come from registration. Clicking RED first takes BLUE off, then puts RED
  // on.
  Click("RED"); Assert.Equal(new[]{"blue off","red off","blue on","blue off","red on"},calls); Assert.Equal("red",Registry.ActiveId);
  // Select refuses an unknown ID, and also one whose availability callback returns false.
  Assert.Throws<ArgumentException>(()=>Registry.Select("green")); Add("hidden",()=>false); Assert.Throws<ArgumentException>(()=>Registry.Select("hidden"));
 }
 [Fact] public void UnlockedVanillaOutfitTakesSkinOffAndLockedOneLeavesItOn(){
  Start(); game.outfits[1].requiredAchievement=ACHIEVEMENTTYPE.Badge; Add("red"); Frame(); Click("RED"); calls.Clear();
  // SetOption returns early for a locked option, so the skin stays on. worn still has no outfit
  // entry, so clicking the skin did not store its option there either.
  Click("Outfit1"); Assert.Empty(calls); Assert.Equal("red",Registry.ActiveId); Assert.False(passport.worn.ContainsKey(Customization.Type.Outfit));
  // An unlocked vanilla outfit takes the skin off, becomes the worn outfit and clears the saved
  // ID. The carriage returns are removed so the check holds with either line ending.
  Click("Outfit0"); Assert.Equal(new[]{"red off"},calls); Assert.Same(game.outfits[0],passport.worn[Customization.Type.Outfit]); Assert.Contains("SelectedSkinId = \n",ConfigText.Replace("\r",""));
  // testUnlockAll lets the locked outfit through SetOption, which takes the skin off as well.
  Click("RED"); passport.testUnlockAll=true; Click("Outfit1"); Assert.Equal("",Registry.ActiveId); Assert.Same(game.outfits[1],passport.worn[Customization.Type.Outfit]);
 }
 [Fact] public void SavedChoiceIsWornOnceItsSkinRegisters(){
  // The file exists before Start, so the plug-in's Bind reads blue from it.
  File.WriteAllText(Path.Combine(folder,CatalogPlugin.Guid+".cfg"),"[Appearance]\nSelectedSkinId = blue\n");
  // red does not match the saved ID and stays off. blue goes on as soon as it registers, right
  // after its registration's off call.
  Start(); Add("red"); Assert.Equal("",Registry.ActiveId); Add("blue"); Assert.Equal("blue",Registry.ActiveId); Assert.Equal(new[]{"red off","blue off","blue on"},calls);
 }
 [Fact] public void AvailabilityAndEnabledDecideWhatShowsAndWornSkinComesBack(){
  bool shown=true; Start(); Add("red",()=>shown); Registry.Select("red"); Frame(); calls.Clear();
  // An unavailable skin leaves the grid. When it is available again, it comes back still worn and
  // marked.
  shown=false; Frame(); Assert.Equal("Outfit0 Outfit1 Outfit2",Grid()); shown=true; Frame(); Assert.Equal("Outfit0 Outfit1 Outfit2 RED|RED*",Grid());
  // Bind returns the plug-in's own entry for the same section and key, so changing its Value
  // toggles the catalog on the next frame.
  var enabled=plugin.Config.Bind("General","Enabled",true); enabled.Value=false; Frame(); Assert.Equal("Outfit0 Outfit1 Outfit2",Grid()); enabled.Value=true; Frame(); Assert.Equal("Outfit0 Outfit1 Outfit2 RED|RED*",Grid());
  // Each hide and each return calls the provider once: off when the skin leaves the grid, on when
  // it returns.
  Assert.Equal(new[]{"red off","red on","red off","red on"},calls);
 }
 [Fact] public void FaultyProvidersAreHiddenAndEachErrorIsLoggedOnce(){
  // bad records nothing, so its calls come only from the others; flaky's availability throws on
  // every query.
  Start(); Add("bad",changed:on=>{if(on)throw new Exception("boom");}); Add("flaky",()=>throw new Exception("nope")); Add("red"); Registry.Select("red"); Registry.Select("bad"); Frame(); Frame();
  // Switching to bad took red off before bad's activation threw, and nothing is worn afterwards.
  // flaky is hidden, and red is listed but not marked.
  Assert.Equal(new[]{"flaky off","red off","red on","red off"},calls); Assert.Equal("",Registry.ActiveId); Assert.Equal("Outfit0 Outfit1 Outfit2 RED|RED",Grid());
  // Two frames ran, yet each provider's error is logged once.
  Assert.Single(Regex.Matches(log.ToString(),"bad: activation: boom")); Assert.Single(Regex.Matches(log.ToString(),"flaky: availability: nope"));
 }
 [Fact] public void CleanupThatThrowsKeepsSkinOnAndBlocksRemovalUntilItSucceeds(){
  bool failing=false; Start(); var sticky=Add("sticky",changed:on=>{if(!on&&failing)throw new Exception("stuck");}); Registry.Select("sticky"); failing=true;
  // With the cleanup throwing, both the deselect and the Dispose are held back: the skin stays
  // active, the registration stays live, and the error is logged.
  Registry.Select(""); sticky.Dispose(); Frame(); Assert.Equal("sticky",Registry.ActiveId); Assert.False(sticky.IsDisposed); Assert.Contains("sticky: cleanup: stuck",log.ToString());
  // Once the cleanup succeeds, the next frame takes the skin off, and Dispose then completes.
  failing=false; Frame(); Assert.Equal("",Registry.ActiveId); sticky.Dispose(); Assert.True(sticky.IsDisposed);
 }
 [Fact] public void DisposedRegistrationIsTakenOffAndLeavesTheGrid(){
  Start(); var red=Add("red"); Registry.Select("red"); Frame(); red.Dispose(); Frame();
  // Disposing the worn skin calls its off once and removes it from the grid on the next frame.
  Assert.Equal(new[]{"red off","red on","red off"},calls); Assert.Equal("Outfit0 Outfit1 Outfit2",Grid());
 }
 [Fact] public void DisablingRestoresVanillaPassportAndEnablingRestartsWithSavedChoice(){
  // Button 3 is the first after the three vanilla outfits and shows red; its label is fetched even
  // if inactive so that it can be checked after disabling.
  Start(); Add("red"); Registry.Select("red"); Frame(); var label=passport.buttons[3].gameObject.GetComponentInChildren<TextMeshProUGUI>(true);
  // Disabling takes the skin off, clears Instance and restores the vanilla grid, and destroys the
  // label, so it compares false.
  plugin.enabled=false; Assert.Equal("red off",calls.Last()); Assert.Null(CatalogPlugin.Instance); Assert.Equal("Outfit0 Outfit1 Outfit2",Grid()); Assert.False((bool)label);
  // After the restart the provider must register again; the saved red is then worn at once and
  // marked.
  plugin.enabled=true; Add("red"); Frame(); Assert.Equal("red on",calls.Last()); Assert.Equal("Outfit0 Outfit1 Outfit2 RED|RED*",Grid());
 }
 [Fact] public void TabChangeOpensThePageOfTheWornSkinAndMarksIt(){
  // 10 vanilla outfits plus a, b and c make 13 options. SetButtons(false) keeps page 0, Outfit0 to
  // Outfit7, even though c is worn.
  Start(10); Add("a"); Add("b"); Add("c"); Registry.Select("c"); passport.SetButtons(false); Assert.Equal("Outfit0 Outfit1 Outfit2 Outfit3 Outfit4 Outfit5 Outfit6 Outfit7",Grid());
  // Coming back by tab change opens the page of the worn skin: c is at index 12, 12 / 8 = 1, so
  // page 1 shows indices 8 to 12.
  passport.activeType=Customization.Type.Skin; passport.SetButtons(true); passport.activeType=Customization.Type.Outfit; passport.SetButtons(true); Assert.Equal("Outfit8 Outfit9 A|A B|B C|C*",Grid());
 }
}
