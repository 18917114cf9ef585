/*
 * Persists objects as JsonUtility JSON, one file per key, in a subdirectory of a base path,
 * encrypted with Enc by default. Keys default to the type's full name, so Save<T>, Load<T>,
 * Overwrite<T> and Remove<T> all address the same file for a given T. The directory is created
 * lazily the first time a path is built through Dir. Read failures are logged and returned as
 * default or false rather than thrown. Default is a shared instance in the ObjectStorage folder
 * under Unity's persistent data path.
 */
using System;
using System.IO;
using UnityEngine;

using RenteNor;
using RenteNor.Encrypt;
using System.Security.Cryptography;

namespace RenteNor
{
    public class ObjectStorage
    {
        private const string StoragePassword = "STORAGE_PASSWORD_PLACEHOLDER";
        private Enc enc;

        private static ObjectStorage defaultInstance = null;
        public static ObjectStorage Default
        {
            get
            {
                if (defaultInstance == null)
                {
                    defaultInstance = new ObjectStorage(DefaultDirName, UnityPersistentDataPath.Instance);
                }
                return defaultInstance;
            }
        }
        private const string DefaultDirName = "ObjectStorage";

        private string dir;
        private DataPath dataPath;
        /// <summary>
        /// Defaults to true. A file written with one setting does not read back under the other,
        /// and the failed read returns default.
        /// </summary>
        public bool EncryptData { get; set; }

        private bool isInitDir;

        private string Dir
        {
            get
            {
                if (!isInitDir)
                {
                    InitDir();
                }
                return dir;
            }
        }

        public string DataPath
        {
            get
            {
                return dataPath.Path;
            }
        }

        public ObjectStorage(string dir, DataPath dataPath = null)
        {
            this.dir = dir;
            this.dataPath = dataPath;
            if (this.dataPath == null)
            {
                this.dataPath = UnityPersistentDataPath.Instance;
            }
            EncryptData = true;

            // The directory name doubles as the Enc salt, so each storage directory has its own
            // key, and renaming the directory leaves existing files unreadable.
            enc = new Enc(StoragePassword, dir);
        }

        public void InitDir()
        {
            //init dirs
            if (isInitDir)
            {
                return;
            }
            string target = Path.Combine(this.DataPath, dir);
            if (!Directory.Exists(target))
            {
                Directory.CreateDirectory(target);
            }
            isInitDir = true;
        }

        private string GetPath(string key)
        {
            // Builds DataPath/dir/key. Going through Dir ensures the folder exists before any file
            // access, and the key is used as the raw file name.
            return Path.Combine(Path.Combine(this.DataPath, Dir), key);
        }

        public void Save<T>(T obj)
        {
            Save(typeof(T).FullName, obj);
        }

        public void Save(string key, object obj)
        {
            string json = JsonUtility.ToJson(obj);
            if (EncryptData)
            {
                json = enc.EncryptString(json);
            }
            // WriteAllText replaces any existing file for the key.
            File.WriteAllText(GetPath(key), json);
        }

        public T Load<T>(string key)
        {
            string path = GetPath(key);

            if (File.Exists(path))
            {
                try
                {
                    string json = File.ReadAllText(path);
                    if (EncryptData)
                    {
                        json = enc.DecryptString(json);
                    }
                    return JsonUtility.FromJson<T>(json);
                }
                catch (Exception e)
                {
                    Debug.LogWarningFormat("Fail to parse json for key:{0}", key);
                    Debug.LogWarning(e);
                    // A read or parse failure yields default(T), which is null for reference
                    // types, the same result as a missing file.
                    return default;
                }
            }
            else
            {
                Debug.LogFormat("Key:{0} not found", key);
                return default;
            }
        }

        public T Load<T>()
        {
            return Load<T>(typeof(T).FullName);
        }

        /// <summary>
        /// Fills the fields of an existing object instead of creating a new one; the return value
        /// only says whether the file was read and parsed.
        /// </summary>
        public bool Overwrite(string key, object obj)
        {
            string path = GetPath(key);

            if (File.Exists(path))
            {
                try
                {
                    string json = File.ReadAllText(path);
                    if (EncryptData)
                    {
                        json = enc.DecryptString(json);
                    }
                    JsonUtility.FromJsonOverwrite(json, obj);
                    return true;
                }
                catch (Exception e)
                {
                    Debug.LogWarningFormat("Fail to parse json for key:{0}", key);
                    Debug.LogWarning(e);
                    return false;
                }
            }
            else
            {
                Debug.LogFormat("Key:{0} not found", key);
                return false;
            }
        }

        public bool Overwrite<T>(T obj)
        {
            return Overwrite(typeof(T).FullName, obj);
        }

        public bool Remove(string key)
        {
            string path = GetPath(key);

            if (File.Exists(path))
            {
                File.Delete(path);
                return true;
            }
            return false;
        }

        public bool Remove<T>()
        {
            return Remove(typeof(T).FullName);
        }

        public bool RemoveAll()
        {
            string target = Path.Combine(this.DataPath, Dir);
            if (Directory.Exists(target))
            {
                Debug.Log("Remove all object in " + target);
                // Deletes the folder recursively and recreates it empty, so later saves need no
                // new InitDir.
                Directory.Delete(target, true);
                Directory.CreateDirectory(target);
                return true;
            }
            return false;
        }
    }

    public class UnityPersistentDataPath : DataPath
    {

        private static string path;

        private UnityPersistentDataPath()
        {

        }

        public static readonly UnityPersistentDataPath Instance = new UnityPersistentDataPath();

        /// <summary>
        /// Reads Application.persistentDataPath once and caches it in a static field.
        /// </summary>
        public string Path
        {
            get
            {
                if (path == null)
                {
                    path = Application.persistentDataPath;
                }
                return path;
            }
        }
    }
}
