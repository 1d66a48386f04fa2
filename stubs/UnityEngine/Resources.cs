// Stand-in for the Unity engine: Resources.Load/LoadAll from <output>/Resources, with the asset
// types it gives (prefabs from X.prefab.json, ScriptableObjects from X.asset.json, TextAssets,
// PNG textures and sprites, WAV clips).
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using System.Text.Json;

namespace UnityEngine
{
    public static class Resources
    {
        private static readonly string[] s_textExtensions = { ".txt", ".json", ".csv", ".bytes" };
        private static readonly Dictionary<(string, string), Object> s_cache = new Dictionary<(string, string), Object>();

        internal static string Root => Path.Combine(AppContext.BaseDirectory, "Resources");

        public static T Load<T>(string path) where T : Object => Load(path, typeof(T)) as T;
        public static Object Load(string path) => Load(path, typeof(Object));

        public static Object Load(string path, Type systemTypeInstance)
        {
            var basePath = Path.Combine(Root, path.Replace('\\', '/'));
            if (typeof(Component).IsAssignableFrom(systemTypeInstance))
                return (Load(path, typeof(GameObject)) as GameObject)?.GetComponent(systemTypeInstance);
            foreach (var file in Candidates(basePath))
            {
                var asset = LoadFile(file, systemTypeInstance);
                if (asset != null && systemTypeInstance.IsInstanceOfType(asset))
                    return asset;
            }
            return null;
        }

        public static T[] LoadAll<T>(string path) where T : Object => LoadAll(path, typeof(T)).Cast<T>().ToArray();

        public static Object[] LoadAll(string path, Type systemTypeInstance)
        {
            var folder = Path.Combine(Root, path);
            if (!Directory.Exists(folder))
                return Array.Empty<Object>();
            return Directory.GetFiles(folder, "*", SearchOption.AllDirectories)
                .OrderBy(f => f, StringComparer.Ordinal)
                .Select(f => LoadFile(f, systemTypeInstance))
                .Where(systemTypeInstance.IsInstanceOfType)
                .ToArray();
        }

        private static IEnumerable<string> Candidates(string pBasePath)
        {
            foreach (var extension in new[] { ".prefab.json", ".asset.json", ".png", ".wav" }.Concat(s_textExtensions))
            {
                if (File.Exists(pBasePath + extension))
                    yield return pBasePath + extension;
            }
        }

        private static string AssetName(string pFile)
        {
            var name = Path.GetFileName(pFile);
            return name.EndsWith(".prefab.json") || name.EndsWith(".asset.json") ? name.Substring(0, name.IndexOf('.')) : Path.GetFileNameWithoutExtension(name);
        }

        /// <summary>Each file loads once per kind, so repeated loads give the same asset, as in Unity.</summary>
        private static Object LoadFile(string pFile, Type pType)
        {
            string kind;
            if (pFile.EndsWith(".prefab.json"))
                kind = "prefab";
            else if (pFile.EndsWith(".asset.json"))
                kind = "asset";
            else if (pFile.EndsWith(".png"))
                kind = pType == typeof(Texture2D) || pType == typeof(Texture) ? "texture" : "sprite";
            else if (pFile.EndsWith(".wav"))
                kind = "clip";
            else if (s_textExtensions.Contains(Path.GetExtension(pFile)))
                kind = "text";
            else
                return null;
            var key = (Path.GetFullPath(pFile), kind);
            if (s_cache.TryGetValue(key, out var cached))
                return cached;
            var name = AssetName(pFile);
            Object asset;
            switch (kind)
            {
                case "prefab":
                    asset = PrefabReader.ReadPrefab(File.ReadAllText(pFile));
                    break;
                case "asset":
                    asset = PrefabReader.ReadAsset(File.ReadAllText(pFile));
                    break;
                case "texture":
                    asset = Texture2D.FromFile(pFile);
                    break;
                case "sprite":
                    var texture = Texture2D.FromFile(pFile);
                    asset = Sprite.Create(texture, new Rect(0, 0, texture.width, texture.height), new Vector2(0.5f, 0.5f), 100);
                    break;
                case "clip":
                    asset = new AudioClip();
                    break;
                default:
                    var bytes = File.ReadAllBytes(pFile);
                    asset = new TextAsset(Encoding.UTF8.GetString(bytes)) { m_bytes = bytes };
                    break;
            }
            asset.name = name;
            s_cache[key] = asset;
            return asset;
        }
    }

    public class TextAsset : Object
    {
        internal byte[] m_bytes;
        public TextAsset() : this("") { }
        public TextAsset(string text) { this.text = text; }
        public string text { get; }
        public byte[] bytes => m_bytes ?? Encoding.UTF8.GetBytes(text);
        public override string ToString() => text;
    }

    public enum FilterMode { Point, Bilinear, Trilinear }

    public class Texture : Object
    {
        public int width { get; protected set; }
        public int height { get; protected set; }
        public FilterMode filterMode { get; set; } = FilterMode.Bilinear;
    }

    public class Texture2D : Texture
    {
        public Texture2D(int width, int height)
        {
            this.width = width;
            this.height = height;
        }

        /// <summary>Reads the size from the PNG header; there are no pixels to decode.</summary>
        public bool LoadImage(byte[] data)
        {
            if (data == null || data.Length < 24 || data[1] != 'P' || data[2] != 'N' || data[3] != 'G')
                return false;
            width = (data[16] << 24) | (data[17] << 16) | (data[18] << 8) | data[19];
            height = (data[20] << 24) | (data[21] << 16) | (data[22] << 8) | data[23];
            return true;
        }

        internal static Texture2D FromFile(string pFile)
        {
            var texture = new Texture2D(2, 2);
            texture.LoadImage(File.ReadAllBytes(pFile));
            texture.name = Path.GetFileNameWithoutExtension(pFile);
            return texture;
        }
    }

    public class Sprite : Object
    {
        public Texture2D texture { get; private set; }
        public Rect rect { get; private set; }
        public Vector2 pivot { get; private set; }
        public float pixelsPerUnit { get; private set; }
        public Bounds bounds => new Bounds(Vector3.zero, new Vector3(rect.width / pixelsPerUnit, rect.height / pixelsPerUnit, 0));

        public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot, float pixelsPerUnit = 100f) =>
            new Sprite { texture = texture, rect = rect, pivot = pivot, pixelsPerUnit = pixelsPerUnit, name = texture?.name };
    }

    public class AudioClip : Object { }

    public class Font : Object { }

    public class Material : Object
    {
        public Material() { }
        public Material(Material source) { name = source?.name; }
    }

    /// <summary>Reads the plain JSON form of prefabs and assets.</summary>
    internal static class PrefabReader
    {
        public static GameObject ReadPrefab(string pJson)
        {
            using var document = JsonDocument.Parse(pJson);
            var fixups = new List<Action<GameObject>>();
            var root = ReadNode(document.RootElement, null, "Default", fixups);
            foreach (var fixup in fixups)
                fixup(root);
            return root;
        }

        public static Object ReadAsset(string pJson)
        {
            using var document = JsonDocument.Parse(pJson);
            var type = FindType(document.RootElement.GetProperty("type").GetString());
            var asset = (Object)Activator.CreateInstance(type, true);
            if (document.RootElement.TryGetProperty("fields", out var fields))
                ValueReader.SetMembers(asset, fields, null, null);
            return asset;
        }

        private static GameObject ReadNode(JsonElement pNode, GameObject pParent, string pParentLayer, List<Action<GameObject>> pFixups)
        {
            var layerName = pNode.TryGetProperty("layer", out var layer) ? layer.GetString() : pParentLayer;
            var gameObject = new GameObject(pNode.TryGetProperty("name", out var name) ? name.GetString() : "GameObject", true, layerName == "UI")
            {
                layer = Math.Max(0, LayerMask.NameToLayer(layerName)),
            };
            if (pNode.TryGetProperty("tag", out var tag))
                gameObject.tag = tag.GetString();
            if (pNode.TryGetProperty("active", out var active))
                gameObject.m_activeSelf = active.GetBoolean();
            if (pNode.TryGetProperty("position", out var position))
                gameObject.transform.localPosition = (Vector3)ValueReader.Read(position, typeof(Vector3), null, null);
            if (pNode.TryGetProperty("rotation", out var rotation))
                gameObject.transform.localRotation = Quaternion.Euler(0, 0, (float)rotation.GetDouble());
            if (pNode.TryGetProperty("scale", out var scale))
                gameObject.transform.localScale = (Vector3)ValueReader.Read(scale, typeof(Vector3), null, null);
            if (pNode.TryGetProperty("size", out var size) && gameObject.transform is RectTransform rect)
                rect.sizeDelta = (Vector2)ValueReader.Read(size, typeof(Vector2), null, null);
            if (pNode.TryGetProperty("components", out var components))
            {
                foreach (var componentNode in components.EnumerateArray())
                {
                    var type = FindType(componentNode.GetProperty("type").GetString());
                    var component = type == typeof(Transform) || type == typeof(RectTransform) ? gameObject.transform : gameObject.AddComponent(type);
                    if (componentNode.TryGetProperty("fields", out var fields))
                    {
                        var fieldsCopy = fields.Clone();
                        pFixups.Add(root => ValueReader.SetMembers(component, fieldsCopy, root, gameObject));
                    }
                }
            }
            if (pParent != null)
            {
                gameObject.transform.m_parent = pParent.transform;
                pParent.transform.m_children.Add(gameObject.transform);
            }
            if (pNode.TryGetProperty("children", out var children))
            {
                foreach (var child in children.EnumerateArray())
                    ReadNode(child, gameObject, layerName, pFixups);
            }
            return gameObject;
        }

        private static readonly Dictionary<string, Type> s_types = new Dictionary<string, Type>();

        /// <summary>A component or asset type by its name (or full name) in the loaded assemblies.</summary>
        internal static Type FindType(string pName)
        {
            if (s_types.TryGetValue(pName, out var found))
                return found;
            foreach (var assembly in AppDomain.CurrentDomain.GetAssemblies())
            {
                Type[] types;
                try { types = assembly.GetTypes(); }
                catch (System.Reflection.ReflectionTypeLoadException e) { types = e.Types.Where(t => t != null).ToArray(); }
                found = types.FirstOrDefault(t => (t.FullName == pName || t.Name == pName) && typeof(Object).IsAssignableFrom(t));
                if (found != null)
                    break;
            }
            return s_types[pName] = found ?? throw new Exception($"Type '{pName}' is not found");
        }
    }
}
