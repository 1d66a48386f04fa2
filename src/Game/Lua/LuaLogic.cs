/*
 * Owns the game's Lua environment, loads scripts into it and keeps handles to Lua globals usable
 * across reloads. Each load first records the global keys that already exist. It then registers
 * the C# bindings, runs the LuaMain resource, and runs the .lua files in the streaming assets Lua
 * folder. Handles made by Get are kept in a list. On a full reload they are released before the
 * environment is disposed, then fetched again from the new one. The RunWithoutCaller overloads log
 * Lua errors and return null instead of throwing.
 */
using System;
using System.Collections.Generic;
using System.IO;
using UnityEngine;
using XLua;

namespace Game.Lua
{
    public class LuaLogic : Singleton<LuaLogic>
    {
        #region Fields

        private LuaEnv                m_luaEnv;
        /// <summary>
        /// Global names present before this load's bindings and scripts ran; rebuilt on every load.
        /// </summary>
        private HashSet<string>       m_basicLuaKeys;
        /// <summary>
        /// Every handle returned by Get; entries are never removed, so each one is refreshed on
        /// every reload.
        /// </summary>
        private List<ILuaObject>      m_createdLuaObjects;
        
        #endregion

        #region Properties

        public LuaEnv Env => m_luaEnv;
        public HashSet<string> BasicLuaKeys => m_basicLuaKeys;

        #endregion
        
        #region Methods

        private void Awake()
        {
            // The list must exist before ReloadLua, which iterates it.
            m_createdLuaObjects = new List<ILuaObject>();
            m_luaEnv = new LuaEnv();
            ReloadLua();
        }

        private TextAsset   LoadLuaFile(string pPath)
        {
            return Resources.Load<TextAsset>("Lua/" + pPath);
        }

        private TextAsset[] LoadLuaFiles(string pPath)
        {
            return Resources.LoadAll<TextAsset>("Lua/" + pPath);
        }

        private void LoadLua()
        {
            Debug.Log("Lua Load Start");
            // Keys are captured before the bindings and LuaMain add their own globals.
            m_basicLuaKeys = new HashSet<string>();
            foreach (var key in m_luaEnv.Global.GetKeys())
            {
                m_basicLuaKeys.Add(key.ToString());
            }

            // Bindings go in first so LuaMain and later scripts can call ExecuteFile and
            // ExecuteFolder.
            LuaBindings.LuaBindings.Init(m_luaEnv);
            RunWithoutCaller(LoadLuaFile("LuaMain"));
            // Loose files run after LuaMain, so a global they assign replaces one of the same name
            // set by LuaMain.
            ExecuteFolderFromFileSystem(Path.Combine(Application.streamingAssetsPath, "Lua"));
            Debug.Log("Lua Load Finished");
        }

        [InspectorButton("Reload Lua")]
        public void ReloadLua()
        {
            if(m_luaEnv != null)
            {
                // Delegates taken from the old env are let go first; the env refuses to be
                // disposed while they are held.
                foreach (var obj in m_createdLuaObjects)
                    obj.Release();
                m_luaEnv.Dispose();
            }
            m_luaEnv = new LuaEnv();
            LoadLua();

            Debug.Log("Lua Loaded");

            // Handles are fetched again only after all scripts have run; if one key is gone,
            // Reload throws and the handles after it in the list are not refreshed.
            foreach (var obj in m_createdLuaObjects) 
                obj.Reload(m_luaEnv);
        }

        [InspectorButton("Reload Lua Without Dispose")]
        public void ReloadLuaWithoutDispose()
        {
            // Scripts rerun in the same environment, so earlier globals and state remain, and
            // BasicLuaKeys now also holds them.
            LoadLua();

            Debug.Log("Lua Loaded");

            foreach (var obj in m_createdLuaObjects)
                obj.Reload(m_luaEnv);
        }

        /// <summary>
        /// Runs pLua as a chunk named pChunk; any exception is logged with name and source and null
        /// is returned, so callers must accept a null result.
        /// </summary>
        public object[] RunWithoutCaller(string pLua, string pChunk)
        {
            try
            {
                return m_luaEnv.DoString(pLua, pChunk);
            }
            catch (Exception e)
            {
                Debug.LogError($"LuaLogic :: lua error while running lua : {pChunk}\n {pLua}");
                Debug.LogError(e);
                return null;
            }
        }
        
        public object[] RunWithoutCaller(TextAsset pLua)
        {
            // A missing asset, for which Resources.Load gives null, returns null without logging.
            if(pLua == null)
                return null;
            
            try
            {
                return m_luaEnv.DoString(pLua.text, pLua.name);
            }
            catch (Exception e)
            {
                Debug.LogError($"LuaLogic :: lua error while running {pLua.name}");
                Debug.LogError(e);
                return null;
            }
        }
        
        public object[] RunWithoutCaller(LuaFile pLua)
        {
            // A default LuaFile, as List.Find returns when nothing matches, has null Text and is
            // skipped here.
            if(pLua.Text == null)
                return null;

            try
            {
                return m_luaEnv.DoString(pLua.Text, pLua.Name);
            }
            catch (Exception e)
            {
                Debug.LogError($"LuaLogic :: lua error while running {pLua.Name}");
                Debug.LogError(e);
                return null;
            }
        }

        /// <summary>
        /// Unlike the other runners, exceptions reach the caller here, and the chunk name is always
        /// "chunk".
        /// </summary>
        public object[] Run(string pLua, GameObject pCaller)
        {
            return m_luaEnv.DoString(pLua, "chunk");
        }

        /// <summary>
        /// Registers the handle before fetching, so a handle whose global is missing stays in the
        /// list even though Reload throws out of this call.
        /// </summary>
        public LuaObject<T> Get<T>(string pName) where T : class
        {
            var result = new LuaObject<T>(pName);
            m_createdLuaObjects.Add(result);
            result.Reload(m_luaEnv);
            return result;
        }

        private void Update()
        {
            m_luaEnv.Tick();
        }

        private void OnDestroy() 
        {
            m_luaEnv.Dispose();
        }

        /// <summary>
        /// Static so it can be bound as a Lua global; FindObjectOfType locates the instance, so a
        /// LuaLogic must exist in the scene. The path is under the Resources Lua folder.
        /// </summary>
        [LuaBindingMethod]
        public static void ExecuteFile(string pPath)
        {
            var logic = FindObjectOfType<LuaLogic>();
            logic.RunWithoutCaller(logic.LoadLuaFile(pPath));
        }

        [LuaBindingMethod]
        public static void ExecuteFolder(string pPath)
        {
            var logic = FindObjectOfType<LuaLogic>();
            // Only the first asset whose name contains FirstPass runs first; if there is none, the
            // null result is skipped. Other FirstPass files and any file whose name contains
            // Generated never run. The rest run in the order LoadAll returns them.
            var targetFile = Array.Find(logic.LoadLuaFiles(pPath), file => file.name.Contains("FirstPass"));
            logic.RunWithoutCaller(targetFile);

            var list = new List<TextAsset>(logic.LoadLuaFiles(pPath));
            list.RemoveAll(file => file.name.Contains("FirstPass"));
            list.RemoveAll(file => file.name.Contains("Generated"));

            foreach (var file in list)
            {
                logic.RunWithoutCaller(file);
            }
        }

        /// <summary>
        /// Applies the same FirstPass and Generated rules to files on disk. Only direct entries
        /// with a .lua extension, in any letter case, are read, and a missing folder does nothing.
        /// </summary>
        public static void ExecuteFolderFromFileSystem(string pPath)
        {
            if (!Directory.Exists(pPath))
                return;
            var logic = FindObjectOfType<LuaLogic>();
            var luaFiles = new List<LuaFile>();
            foreach (var path in Directory.GetFileSystemEntries(pPath))
            {
                if(Path.GetExtension(path).ToLower() != ".lua")
                    continue;
                var file = new LuaFile(Path.GetFileNameWithoutExtension(path), File.ReadAllText(path));
                luaFiles.Add(file);
            }

            var targetFile = luaFiles.Find(file => file.Name.Contains("FirstPass"));
            logic.RunWithoutCaller(targetFile);

            var list = new List<LuaFile>(luaFiles);
            list.RemoveAll(file => file.Name.Contains("FirstPass"));
            list.RemoveAll(file => file.Name.Contains("Generated"));

            foreach (var file in list)
            {
                logic.RunWithoutCaller(file);
            }
        }

        #endregion
    }

    /// <summary>
    /// Reloadable handle to one Lua global of type T. It starts released and becomes usable only
    /// after Reload succeeds; Release clears it again, and Value throws while it is released or
    /// null.
    /// </summary>
    public class LuaObject<T> : ILuaObject where T : class
    {
        #region Fields

        private T m_object;
        private bool m_released;
        private string m_key;

        #endregion

        #region Properties

        public T Value
        {
            get
            {
                if (m_object == null || m_released)
                {
                    throw new Exception("Accessing to released object");
                }

                return m_object;
            }
        }

        #endregion

        #region Constructors
        public LuaObject(string pKey)
        {
            m_key = pKey;
            m_released = true;
        }

        #endregion

        #region Methods

        public void Release()
        {
            m_object = null;
            m_released = true;
        }

        public void Reload(LuaEnv pEnv)
        {
            // m_object is set before the check but m_released is left as it was, so after a failed
            // reload Value still throws.
            m_object = pEnv.Global.Get<string, T>(m_key);
            if (m_object == null)
            {
                throw new Exception("Lua Object not found by key : " + m_key);
            }

            m_released = false;
        }

        #endregion

    }
}
