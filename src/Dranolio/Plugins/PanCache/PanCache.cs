/*
 * Wraps System.IO file operations under Application.temporaryCachePath, mapping each cache folder
 * name to "<cache path>/<folder>/" and appending relative paths by plain string joining. Public
 * methods catch every exception and either log it or return a fallback (null, an empty array or
 * false), so callers learn of failure only through return values or the log. Writes and moves
 * first create the parent directory of the target file.
 */
using System;
using System.IO;
using Dranolio.Plugins.PanLog;
using Dranolio.Plugins.Utility;
using UnityEngine;

namespace Dranolio.Plugins.PanCache
{
    /// <summary>
    /// This is a library to use unity cachePath which is removed immediately when device memory is insufficient.
    /// Wrapped by System.Io
    /// Perfect for storing ad videos since it can be deleted or corrupted without causing too much problem.
    /// EX: PanCache.Instance.WriteFile( cacheFolderName, CacheFolders.AdBar + fileName, photoBytes );
    /// EX: PanCache.Instance.DoesFileExist( cacheFolderName, CacheFolders.AdBar + fileName )
    /// </summary>
    public class PanCache : Singleton<PanCache>
    {
        /// <summary>
        /// Logs only at Warning level and above.
        /// </summary>
        protected PanLog.PanLog Log = new PanLog.PanLog(typeof(PanCache).Name, DebugLevels.Warning);

        /// <summary>
        /// On failure the whole exception is logged, not only its message.
        /// </summary>
        public void CreateCacheIfNotExist(string cacheFolder)
        {
            try
            {
                CreateCacheDirectoryIfNotExist(GetFolderPath(cacheFolder));
            }
            catch (Exception ex)
            {
                Log.Error(GetType().Name, $"{ex}");
            }
        }

        /// <summary>
        /// Returns the absolute path that was written, or null if any step threw.
        /// </summary>
        public string WriteFile(string cacheFolderName, string relativeFilePath, byte[] bytes)
        {
            try
            {
                var path = GetFolderPath(cacheFolderName) + relativeFilePath;
                // With fromFilePath set, the file's parent is created, so "Ads/clip.mp4" in folder
                // "Videos" creates ".../Videos/Ads".
                CreateCacheDirectoryIfNotExist(path, true);
                File.WriteAllBytes(path, bytes);
                return path;
            }
            catch (Exception ex)
            {
                Log.Error(GetType().Name, ex.Message);
            }

            return null;
        }

        /// <summary>
        /// The folder is used as given, not passed through GetFolderPath, and any error, including
        /// a missing directory, yields an empty array.
        /// </summary>
        public string[] GetAllFilesFromCache(string cacheFolderName)
        {
            try
            {
                return Directory.GetFiles(cacheFolderName, "*.*", SearchOption.AllDirectories);
            }
            catch (Exception)
            {
                return new string[] { };
            }
        }

        /// <summary>
        /// Any exception while building the path or checking it is reported as "not found".
        /// </summary>
        public bool DoesFileExist(string cacheFolderName, string relativeFilePath)
        {
            try
            {
                var path = GetFolderPath(cacheFolderName) + relativeFilePath;
                return File.Exists(path);
            }
            catch (Exception)
            {
                return false;
            }
        }

        /// <summary>
        /// An empty or null newFilePath keeps the file's relative path in the destination folder.
        /// </summary>
        public void MoveFile(string cacheFolderName, string relativeFilePath, string destinationFolder, string newFilePath = "")
        {
            try
            {
                if (string.IsNullOrEmpty(newFilePath))
                {
                    newFilePath = relativeFilePath;
                }

                var destinationPath = GetFolderPath(destinationFolder) + newFilePath;
                CreateCacheDirectoryIfNotExist(destinationPath, true);
                // File.Move throws if the destination already exists; that exception is caught
                // below and logged as a warning.
                File.Move(GetFolderPath(cacheFolderName) + relativeFilePath, destinationPath);
            }
            catch (Exception ex)
            {
                Log.Warning(GetType().Name, $"Moving file failed {ex.Message}");
            }
        }

        public void DeleteFile(string cacheFolderName, string relativeFilePath)
        {
            try
            {
                File.Delete(GetFolderPath(cacheFolderName) + relativeFilePath);
            }
            catch (Exception ex)
            {
                Log.Warning(GetType().Name, $"Deleting file failed {ex.Message}");
            }
        }

        /// <summary>
        /// The path goes through GetFolderPath, and deletion is recursive, so everything below the
        /// folder is removed.
        /// </summary>
        public void DeleteDirectory(string relativeDirectoryPath)
        {
            try
            {
                var directoryPath = GetFolderPath(relativeDirectoryPath);
                if (Directory.Exists(directoryPath))
                {
                    Directory.Delete(directoryPath, true);
                }
            }
            catch (Exception ex)
            {
                Log.Warning(GetType().Name, $"Deleting directory failed {ex.Message}");
            }
        }

        private void CreateCacheDirectoryIfNotExist(string path, bool fromFilePath = false)
        {
            if (fromFilePath)
            {
                var directoryName = Path.GetDirectoryName(path);
                if (string.IsNullOrEmpty(directoryName))
                {
                    // Thrown so the calling public method catches it and logs instead of writing
                    // to an empty path.
                    throw new Exception("Wrong Directory Name");
                }

                path = directoryName;
            }

            if (Directory.Exists(path))
            {
                return;
            }

            Directory.CreateDirectory(path);
        }

        public string GetFolderPath(string cacheFolderName)
        {
            // Folder "Videos" gives "{temporaryCachePath}/Videos/"; the trailing slash lets
            // relative paths be appended directly, so they should not start with one.
            return string.Format("{0}/{1}/", Application.temporaryCachePath, cacheFolderName);
        }
    }
}
