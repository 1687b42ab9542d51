// Stand-in for the Unity engine (UnityEngine), only the members that the catalog, its tests and the example call. Objects compare
// false once destroyed (a game object's components and children with it); AddComponent runs Awake then OnEnable, `enabled` runs
// OnEnable/OnDisable, and SendMessage is how the host runs a frame's LateUpdate. ImageConversion.LoadImage decodes images for real with StbImageSharp.
using System; using System.Collections.Generic; using System.Linq; using System.Reflection; using StbImageSharp;
namespace UnityEngine {
public class Object { bool destroyed; public string name;
 /// <summary>
 /// A destroyed object compares false, so callers drop it as Unity code does.
 /// </summary>
 public static implicit operator bool(Object value)=>value is not null&&!value.destroyed;
 public static void Destroy(Object value){ if(value is null)return; value.destroyed=true; if(value is GameObject owner){foreach(var c in owner.components)c.destroyed=true; foreach(var child in owner.transform.children)Destroy(child.gameObject);} }
 public static void DestroyImmediate(Object value)=>Destroy(value);
}
public class ScriptableObject:Object { public static T CreateInstance<T>()where T:ScriptableObject,new()=>new T(); }
public static class Application { public static bool isPlaying; }
public sealed class DefaultExecutionOrder:Attribute { public DefaultExecutionOrder(int order){} }
public class Component:Object { public GameObject gameObject; public Transform transform=>gameObject.transform;
 /// <summary>
 /// Runs an engine message such as Awake; like Unity it finds private methods declared on base classes too.
 /// </summary>
 internal void Call(string message){ for(var t=GetType();t!=null;t=t.BaseType){var m=t.GetMethod(message,BindingFlags.Instance|BindingFlags.Public|BindingFlags.NonPublic|BindingFlags.DeclaredOnly,Type.EmptyTypes);if(m!=null){m.Invoke(this,BindingFlags.DoNotWrapExceptions,null,null,null);return;}} }
}
public class Transform:Component { public Transform parent; internal readonly List<Transform> children=new List<Transform>();
 public void SetParent(Transform value,bool worldPositionStays){ parent?.children.Remove(this); parent=value; value?.children.Add(this); }
}
public sealed class RectTransform:Transform { public Vector2 anchorMin,anchorMax,pivot,anchoredPosition,sizeDelta,offsetMin,offsetMax; }
public class MonoBehaviour:Component { bool on=true;
 public bool enabled{get=>on;set{if(on==value)return;on=value;Call(value?"OnEnable":"OnDisable");}}
}
public sealed class GameObject:Object { internal readonly List<Component> components=new List<Component>(); public readonly Transform transform; public int layer; public bool activeSelf{get;private set;}=true;
 /// <summary>
 /// Asking for a RectTransform makes it the object's transform, as UI objects have.
 /// </summary>
 public GameObject(string name,params Type[] types){ this.name=name; transform=types.Contains(typeof(RectTransform))?new RectTransform():new Transform(); transform.gameObject=this; components.Add(transform); foreach(var t in types.Where(t=>t!=typeof(RectTransform)))AddComponent(t); }
 public T AddComponent<T>()where T:Component=>(T)AddComponent(typeof(T));
 Component AddComponent(Type type){ var c=(Component)Activator.CreateInstance(type); c.gameObject=this; components.Add(c); c.Call("Awake"); if(c is MonoBehaviour b&&b.enabled)c.Call("OnEnable"); return c; }
 public T GetComponent<T>()=>components.OfType<T>().FirstOrDefault();
 public T GetComponentInChildren<T>(bool includeInactive)where T:Component{ if(!activeSelf&&!includeInactive)return null; return GetComponent<T>()??transform.children.Select(c=>c.gameObject.GetComponentInChildren<T>(includeInactive)).FirstOrDefault(c=>c is not null); }
 public void SetActive(bool value)=>activeSelf=value;
 /// <summary>
 /// The host runs a frame by sending LateUpdate to every enabled behaviour.
 /// </summary>
 public void SendMessage(string message){ foreach(var c in components.ToArray())if(c is not MonoBehaviour b||b.enabled)c.Call(message); }
}
public record struct Vector2(float x,float y) { public static readonly Vector2 zero=new Vector2(0,0),one=new Vector2(1,1); }
public record struct Color(float r,float g,float b,float a) { public static readonly Color white=new Color(1,1,1,1); }
public enum TextureFormat { RGBA32 }
public sealed class Texture2D:Object { public int width,height; public Texture2D(int width,int height,TextureFormat format,bool mipChain){this.width=width;this.height=height;} }
public static class ImageConversion {
 /// <summary>
 /// Takes the size from the decoded image; data that does not decode gives false and leaves the texture as it was.
 /// </summary>
 public static bool LoadImage(Texture2D texture,byte[] data,bool markNonReadable){ try{var image=ImageResult.FromMemory(data,ColorComponents.RedGreenBlueAlpha);texture.width=image.Width;texture.height=image.Height;return true;}catch(Exception){return false;} }
}}
