/*
 * Three static helpers: a check that a folder exists, and the persistent and streaming asset
 * folders, each with "/" added so a file name can follow.
 */
using System.IO;
using UnityEngine;

namespace AlroZa
{
    public class CommonUtils
    {
        public static bool CheckDirectory(string path)
        {
            return Directory.Exists(path);
        }

        public static string GetPersistentDataPath()
        {
            return Application.persistentDataPath + "/";
        }

        public static string GetStreamingAssetsPath()
        {
            return Application.streamingAssetsPath + "/";
        }
    }
}
