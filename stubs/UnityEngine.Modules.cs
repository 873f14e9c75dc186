// Stand-in for the Unity engine's modules: rendering, text, animation, 2D physics, pointer input, audio, assets and the Android Java bridge.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace UnityEngine
{
    public class Material : Object
    {
        public Color color = Color.white;
        /// <summary>
        /// Only color and name are copied from source; Unity's copy constructor also takes the
        /// shader and every other property.
        /// </summary>
        public Material(Material source) { if (source != null) { color = source.color; name = source.name; } }
    }

    public class Sprite : Object
    {
        public Vector4 outerUV = new Vector4(0, 0, 1, 1);
        public Vector4 innerUV = new Vector4(0, 0, 1, 1);
        public Vector4 padding;
    }

    public class Canvas : Behaviour { public int sortingOrder; }

    public class CanvasGroup : Component { public float alpha = 1; }

    public class Camera : Behaviour { }

    public enum FontStyle { Normal, Bold, Italic, BoldAndItalic }

    public struct CharacterInfo { public int index; public int size; public FontStyle style; public int advance; }

    /// <summary>A font whose glyphs are found only after they were requested at that size and style.</summary>
    public class Font : Object
    {
        readonly HashSet<(char, int, FontStyle)> requested = new HashSet<(char, int, FontStyle)>();
        public int fontSize { get; }

        public Font(string name, int size = 14) { this.name = name; fontSize = size; }

        public static Font CreateDynamicFontFromOSFont(string fontname, int size) => new Font(fontname, size);

        public void RequestCharactersInTexture(string characters, int size = 0, FontStyle style = FontStyle.Normal)
        {
            foreach (var ch in characters) requested.Add((ch, size == 0 ? fontSize : size, style));
        }

        public bool GetCharacterInfo(char ch, out CharacterInfo info, int size = 0, FontStyle style = FontStyle.Normal)
        {
            size = size == 0 ? fontSize : size;
            info = default;
            if (!requested.Contains((ch, size, style))) return false;
            // advance follows a fixed rule, half the size for ASCII and the full size otherwise (7
            // for 'a' at size 14), while Unity uses the glyph's real metrics.
            info = new CharacterInfo { index = ch, size = size, style = style, advance = ch < 0x80 ? size / 2 : size };
            return true;
        }
    }

    public enum WrapMode { Once = 1, Loop = 2, PingPong = 4, Default = 0, ClampForever = 8 }

    public class AnimationClip : Object
    {
        public AnimationClip(string name) { this.name = name; }
    }

    public class AnimationState
    {
        public string name;
        public float time;
        public bool enabled;
    }

    public class Animation : Behaviour
    {
        readonly Dictionary<string, AnimationState> states = new Dictionary<string, AnimationState>();
        public AnimationClip clip;
        public WrapMode wrapMode;

        public void AddClip(AnimationClip clip, string newName)
        {
            states[newName] = new AnimationState { name = newName };
            if (this.clip == null) this.clip = clip;
        }

        public int GetClipCount() => states.Count;
        public AnimationState this[string name] => states.TryGetValue(name, out var s) ? s : null;
        public bool Play() => clip != null && Play(clip.name);

        public bool Play(string animation)
        {
            if (!states.ContainsKey(animation)) return false;
            foreach (var s in states.Values) s.enabled = s.name == animation;
            return true;
        }

        /// <summary>
        /// State time never advances and wrapMode is not read, so a played state stays playing
        /// until another is played; Unity ends a Once clip after its length.
        /// </summary>
        public bool IsPlaying(string name) => enabled && this[name]?.enabled == true;

        /// <summary>Applies the enabled states' current poses; this stand-in has no poses to apply.</summary>
        public void Sample() { }
    }

    public struct AnimatorStateInfo
    {
        internal string name;
        public float normalizedTime { get; internal set; }
        public bool IsName(string stateName) => name == stateName;
    }

    public class Animator : Behaviour
    {
        readonly Dictionary<int, AnimatorStateInfo> layers = new Dictionary<int, AnimatorStateInfo>();
        /// <summary>
        /// The state and normalizedTime are set at once and never advance; Unity applies Play at
        /// the animator's next update and then moves normalizedTime on with time.
        /// </summary>
        public void Play(string stateName, int layer, float normalizedTime) =>
            layers[layer] = new AnimatorStateInfo { name = stateName, normalizedTime = normalizedTime };
        public AnimatorStateInfo GetCurrentAnimatorStateInfo(int layerIndex) => layers.TryGetValue(layerIndex, out var s) ? s : default;
    }

    public struct Keyframe
    {
        public float time, value, inTangent, outTangent;
        public Keyframe(float time, float value, float inTangent = 0, float outTangent = 0)
        { this.time = time; this.value = value; this.inTangent = inTangent; this.outTangent = outTangent; }
    }

    /// <summary>Hermite curve through its keys, clamped outside them.</summary>
    public class AnimationCurve
    {
        public Keyframe[] keys;
        public AnimationCurve(params Keyframe[] keys) { this.keys = keys.OrderBy(k => k.time).ToArray(); }

        public float Evaluate(float time)
        {
            if (keys.Length == 0) return 0;
            if (time <= keys[0].time) return keys[0].value;
            if (time >= keys[keys.Length - 1].time) return keys[keys.Length - 1].value;
            int i = 0;
            while (keys[i + 1].time < time) i++;
            Keyframe a = keys[i], b = keys[i + 1];
            float dt = b.time - a.time, t = (time - a.time) / dt, t2 = t * t, t3 = t2 * t;
            return (2 * t3 - 3 * t2 + 1) * a.value + (t3 - 2 * t2 + t) * a.outTangent * dt
                + (-2 * t3 + 3 * t2) * b.value + (t3 - t2) * b.inTangent * dt;
        }
    }

    public class Rigidbody2D : Component
    {
        public Vector2 velocity;
        public float gravityScale = 1;
        public bool simulated = true;
        public float mass = 1;
        /// <summary>
        /// Velocity changes at once, as if the force acted for one fixed step; Unity applies the
        /// force during the next physics step.
        /// </summary>
        public void AddForce(Vector2 force) => velocity += force / mass * Time.fixedDeltaTime;
    }

    public class Collider2D : Behaviour { }
    public class BoxCollider2D : Collider2D { }

    public class Collision2D { }

    public static class RectTransformUtility
    {
        /// <summary>With no camera the screen point lies on the rect's plane as it is.</summary>
        public static bool ScreenPointToWorldPointInRectangle(RectTransform rect, Vector2 screenPoint, Camera cam, out Vector3 worldPoint)
        {
            // Always true, and cam and the rect's rotation go unused; Unity casts a ray to the
            // rect's plane and returns false on a miss.
            worldPoint = new Vector3(screenPoint.x, screenPoint.y, rect ? rect.position.z : 0);
            return true;
        }
    }

    public enum AudioRolloffMode { Logarithmic, Linear, Custom }

    public class AudioClip : Object
    {
        public float length { get; }
        public AudioClip(string name, float length) { this.name = name; this.length = length; }
    }

    public class AudioSource : Behaviour
    {
        float playAt = -1;
        public float volume = 1;
        public bool loop;
        public AudioRolloffMode rolloffMode;
        public bool playOnAwake = true;
        public AudioClip clip;

        public void Play() => PlayDelayed(0);
        public void PlayDelayed(float delay) => playAt = clip != null ? Time.time + delay : -1;
        public void Stop() => playAt = -1;
        public bool isPlaying => playAt >= 0 && Time.time >= playAt && (loop || Time.time < playAt + clip.length);
    }

    /// <summary>Serves what the host registered under a path, as a build's Resources folder would.</summary>
    public static class Resources
    {
        static readonly Dictionary<string, Object> assets = new Dictionary<string, Object>();
        public static void Add(string path, Object asset) => assets[path] = asset;
        public static T Load<T>(string path) where T : Object => assets.TryGetValue(path, out var a) ? a as T : null;
    }

    public static class Application
    {
        public static string persistentDataPath = Path.Combine(Path.GetTempPath(), "game-persistent");
        public static string streamingAssetsPath = Path.Combine(Path.GetTempPath(), "game-streaming");
    }

    public class AsyncOperation
    {
        public event Action<AsyncOperation> completed;
        internal void Complete() => completed?.Invoke(this);
    }

    public class AssetBundleCreateRequest : AsyncOperation
    {
        public AssetBundle assetBundle { get; internal set; }
    }

    /// <summary>A bundle file holds one asset named after the file: an AudioClip whose data is 16-bit mono PCM at 44.1 kHz.</summary>
    public class AssetBundle : Object
    {
        Object asset;

        public static AssetBundleCreateRequest LoadFromFileAsync(string path)
        {
            var request = new AssetBundleCreateRequest();
            Engine.pending.Add(() =>
            {
                if (File.Exists(path))
                {
                    var assetName = Path.GetFileNameWithoutExtension(path);
                    var bundle = new AssetBundle { name = assetName };
                    bundle.asset = new AudioClip(assetName, new FileInfo(path).Length / 88200f);
                    request.assetBundle = bundle;
                }
                request.Complete();
            });
            return request;
        }

        public Object LoadAsset(string name) => !isDestroyed && asset != null && asset.name == name ? asset : null;
        public void Unload(bool unloadAllLoadedObjects)
        {
            if (unloadAllLoadedObjects) asset.DestroyNow();
            DestroyNow();
        }
    }

    /// <summary>The device's Java side: records each static call and answers what a test set for that method.</summary>
    public class AndroidJavaClass
    {
        public static readonly List<(string className, string method, object[] args)> Calls = new List<(string, string, object[])>();
        public static readonly Dictionary<string, object> Answers = new Dictionary<string, object>();
        readonly string className;

        public AndroidJavaClass(string className) { this.className = className; }

        public void CallStatic(string methodName, params object[] args)
        {
            lock (Calls) Calls.Add((className, methodName, args));
        }

        public T CallStatic<T>(string methodName, params object[] args)
        {
            CallStatic(methodName, args);
            // Answers are looked up by method name alone, whatever the class; an unset name gives
            // default(T), where Unity would call into Java.
            lock (Calls) return Answers.TryGetValue(methodName, out var answer) ? (T)answer : default;
        }
    }
}

namespace UnityEngine.Events
{
    public delegate void UnityAction();

    public class UnityEvent
    {
        readonly List<UnityAction> listeners = new List<UnityAction>();
        public void AddListener(UnityAction call) => listeners.Add(call);
        public void Invoke() { foreach (var l in listeners.ToList()) l(); }
    }
}

namespace UnityEngine.EventSystems
{
    public interface IEventSystemHandler { }
    public interface IBeginDragHandler : IEventSystemHandler { void OnBeginDrag(PointerEventData eventData); }
    public interface IDragHandler : IEventSystemHandler { void OnDrag(PointerEventData eventData); }
    public interface IEndDragHandler : IEventSystemHandler { void OnEndDrag(PointerEventData eventData); }

    public struct RaycastResult { public GameObject gameObject; }

    public class PointerEventData
    {
        public Vector2 position;
        public Camera pressEventCamera;
        public RaycastResult pointerCurrentRaycast;
    }
}

namespace UnityEngine.Sprites
{
    public static class DataUtility
    {
        public static Vector4 GetOuterUV(Sprite sprite) => sprite.outerUV;
        public static Vector4 GetInnerUV(Sprite sprite) => sprite.innerUV;
        public static Vector4 GetPadding(Sprite sprite) => sprite.padding;
    }
}

namespace UnityEngine.UI
{
    public class VertexHelper
    {
        public readonly List<(Vector3 position, Color32 color, Vector2 uv)> vertices = new List<(Vector3, Color32, Vector2)>();
        public readonly List<int> indices = new List<int>();
        public int currentVertCount => vertices.Count;
        public void Clear() { vertices.Clear(); indices.Clear(); }
        public void AddVert(Vector3 position, Color32 color, Vector2 uv0) => vertices.Add((position, color, uv0));
        public void AddTriangle(int idx0, int idx1, int idx2) => indices.AddRange(new[] { idx0, idx1, idx2 });
    }

    public abstract class Graphic : Behaviour
    {
        static Material defaultMaterial;
        Material material_;
        public virtual Color color { get; set; } = Color.white;

        /// <summary>Without a material of its own a graphic shows the engine's shared default material.</summary>
        public virtual Material material
        {
            get => material_ ? material_ : defaultMaterial ??= new Material(null) { name = "Default UI Material" };
            set => material_ = value;
        }

        public RectTransform rectTransform => transform as RectTransform;
        public Rect GetPixelAdjustedRect() => rectTransform.rect;

        /// <summary>Fills a mesh the way the canvas does when the graphic is dirty.</summary>
        public VertexHelper Rebuild()
        {
            var vh = new VertexHelper();
            OnPopulateMesh(vh);
            return vh;
        }

        protected virtual void OnPopulateMesh(VertexHelper vh) => vh.Clear();
    }

    /// <summary>
    /// Image and Text add no OnPopulateMesh, so Rebuild gives them an empty mesh; Unity fills
    /// sprite or glyph quads.
    /// </summary>
    public class Image : Graphic
    {
        public Sprite sprite;
        /// <summary>
        /// Fixed at 1 whatever the sprite; Unity divides the sprite's pixels per unit by the
        /// canvas's reference pixels per unit.
        /// </summary>
        public float pixelsPerUnit => 1;
    }

    public class RawImage : Graphic { }

    public class Text : Graphic
    {
        public string text;
        public Font font;
        public int fontSize = 14;
        public FontStyle fontStyle;
    }

    public class Shadow : Behaviour { public Color effectColor = new Color(0, 0, 0, 0.5f); }
    public class Outline : Shadow { }

    public class Button : Behaviour
    {
        public class ButtonClickedEvent : Events.UnityEvent { }
        public ButtonClickedEvent onClick { get; } = new ButtonClickedEvent();
    }
}
