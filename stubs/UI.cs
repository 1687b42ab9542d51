// Stand-in for Unity UI (UnityEngine.UI) and TextMeshPro (TMPro): the graphics the catalog's name labels are made of, as plain data.
namespace UnityEngine.UI { public class Graphic:MonoBehaviour { public Color color=Color.white; public bool raycastTarget=true; } public class Image:Graphic {} }
namespace TMPro { public enum TextAlignmentOptions { Center }
 public sealed class TMP_FontAsset:UnityEngine.Object {}
 public class TextMeshProUGUI:UnityEngine.UI.Graphic { public string text; public TMP_FontAsset font; public float fontSize; public TextAlignmentOptions alignment; }
}
