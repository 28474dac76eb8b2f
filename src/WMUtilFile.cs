/*
 * Reads and writes local files either through Unity's WWW loader, which also accepts
 * streaming-asset URLs, or through direct file IO, with optional DES encryption via WMUtilEncrypt
 * applied to the raw bytes. The text helpers delegate to the byte helpers, so a failed read shows
 * up as null and a failed write as false. The folder helpers copy, move, reset and measure trees
 * recursively, and ProcessAllFiles walks a tree through a callback. The MD5 helpers return
 * lowercase hex digests.
 */
using System.IO;
using UnityEngine;
using System.Security.Cryptography;
using System;
using System.Text;

public class WMUtilFile
{
    /// <summary>
    /// 通过WWW读取资源文本
    /// </summary>
    /// <param name="fullLocalPath">例如：Application.streamingAssetsPath + "/xxx.txt" </param>
    /// <returns></returns>
    public static string WWWReadText(string fullLocalPath, bool needDecrypt = false, bool logError = true)
    {
        // A failed read returns null here, before any decryption, so callers get null rather than
        // an exception. Decryption runs on the raw bytes before UTF-8 decoding, which matches the
        // encode-then-encrypt order in IOWriteUTF8.
        var bytes = WWWReadBytes(fullLocalPath, logError);
        if (bytes == null) return null;
        if (needDecrypt) { bytes = WMUtilEncrypt.DESDecrypt(bytes); }
        return Encoding.UTF8.GetString(bytes);
    }

    public static byte[] WWWReadBytes(string fullLocalPath, bool logError = true)
    {
        using (var www = new WWW(fullLocalPath))
        {
            // Blocks the calling thread, polling every 100 ms, until the load finishes or reports
            // an error; nothing here limits how long that takes.
            while (!www.isDone && string.IsNullOrEmpty(www.error)) { System.Threading.Thread.Sleep(100); }
            if (!string.IsNullOrEmpty(www.error))
            {
                // logError only picks the log severity; both branches return null.
                if (logError)
                {
                    Debug.LogError("WWW读取错误，传入路径：" + fullLocalPath + "，错误消息：" + www.error);
                }
                else
                {
                    Debug.Log("WWW读取错误，传入路径：" + fullLocalPath + "，错误消息：" + www.error);
                }
                return null;
            }

            return www.bytes;
        }
    }

    /// <summary>
    /// 通过IO读取文本文件
    /// </summary>
    /// <param name="fullLocalPath">例如：Application.persistentDataPath + "/xxx.txt"</param>
    /// <returns></returns>
    public static string IOReadUTF8(string fullLocalPath, bool needDecrypt = false)
    {
        var bytes = IOReadBytes(fullLocalPath);
        if (bytes == null) return null;
        if (needDecrypt) { bytes = WMUtilEncrypt.DESDecrypt(bytes); }
        return Encoding.UTF8.GetString(bytes);
    }

    public static byte[] IOReadBytes(string fullLocalPath)
    {
        try
        {
            // A missing file yields null instead of an exception, so IOReadUTF8 returns null too.
            if (!File.Exists(fullLocalPath))
            {
                return null;
            }

            Stream stream = new FileStream(fullLocalPath, FileMode.Open, FileAccess.Read);
            // The buffer is sized to the whole file and filled with a single Read call, so the
            // whole file is held in memory.
            var bytes = new byte[stream.Length];
            stream.Read(bytes, 0, bytes.Length);
            stream.Dispose();
            return bytes;
        }
        catch (IOException e)
        {
            // IO failures are logged, then rethrown as a plain Exception that carries only the
            // message, so callers cannot catch IOException specifically.
            Debug.LogError("读取文件失败，路径：" + fullLocalPath + "，错误信息：" + e.ToString());
            throw new Exception("ReadFile Failed: " + e.Message);
        }

    }


    /// <summary>
    /// 写入指定路径文件
    /// </summary>
    /// <param name="fullLocalPath"></param>
    /// <param name="text"></param>
    public static bool IOWriteUTF8(string fullLocalPath, string text, bool needEncrypt = false)
    {
        // Encodes before encrypting, the reverse of IOReadUTF8, so text written with needEncrypt
        // true reads back with needDecrypt true.
        var bytes = Encoding.UTF8.GetBytes(text);
        if (needEncrypt) { bytes = WMUtilEncrypt.DESEncrypt(bytes); }
        return IOWriteBytes(fullLocalPath, bytes);
    }

    public static bool IOWriteBytes(string fullLocalPath, byte[] bytes)
    {
        try
        {
            // Missing parent folders are created first, so writing into a new subfolder succeeds.
            string dirPath = Path.GetDirectoryName(fullLocalPath);
            if (!Directory.Exists(dirPath))
            {
                Directory.CreateDirectory(dirPath);
            }

            // FileMode.Create truncates an existing file, so the new bytes replace it completely
            // rather than overwriting only its start.
            Stream sw = new FileStream(fullLocalPath, FileMode.Create);
            sw.Seek(0, SeekOrigin.Begin); //写之前设置yu
            sw.Write(bytes, 0, bytes.Length);
            sw.Dispose();
            return true;
        }
        catch (IOException e)
        {
            // Only IOException is turned into false; other exceptions, such as an access denial,
            // reach the caller.
            Debug.LogError("WriteFile failed: " + e.Message);
            return false;
        }
    }

    public static void FileMove(string sourceFile, string destFile)
    {
        // The destination is removed first, then the source is copied by reading all of its bytes.
        // The source is deleted only after the write has returned, so a write that throws leaves
        // the source in place.
        if (File.Exists(destFile))
        {
            File.Delete(destFile);
        }
        var bytes = File.ReadAllBytes(sourceFile);
        File.WriteAllBytes(destFile, bytes);
        File.Delete(sourceFile);
    }

    /// <summary>
    /// Copies the current destination to oldDestFileBackup, then overwrites the destination with
    /// the source and deletes the source. destFile must already exist, because reading it is the
    /// first step.
    /// </summary>
    public static void FileReplace(string sourceFile, string destFile, string oldDestFileBackup)
    {
        var bytes = File.ReadAllBytes(destFile);
        File.WriteAllBytes(oldDestFileBackup, bytes);

        bytes = File.ReadAllBytes(sourceFile);
        File.WriteAllBytes(destFile, bytes);

        File.Delete(sourceFile);
    }

    /// <summary>
    /// 确保目录一定存在：该目录一定存在，并且该目录下一定没有任何文件、文件夹
    /// </summary>
    public static void ResetDir(string dirPath)
    {
        // Either way the directory ends up existing and empty; an existing one is deleted
        // recursively and recreated rather than emptied in place.
        if (!Directory.Exists(dirPath))
        {
            Directory.CreateDirectory(dirPath);
        }
        else
        {
            var dirInfo = new DirectoryInfo(dirPath);
            dirInfo.Delete(true);
            Directory.CreateDirectory(dirPath);
        }
    }

    /// <summary>
    /// 创建目录，如果已经存在，则直接返回
    /// </summary>
    /// <param name="dirPath"></param>
    public static void CreateDir(string dirPath)
    {
        if (!Directory.Exists(dirPath))
        {
            Directory.CreateDirectory(dirPath);
        }
    }

    /// <summary>
    /// 删除目录（如果此目录存在的话）
    /// </summary>
    /// <param name="dirPath"></param>
    public static void DeleteDir(string dirPath)
    {
        if (Directory.Exists(dirPath))
        {
            var dirInfo = new DirectoryInfo(dirPath);
            dirInfo.Delete(true);
        }
    }

    /// <summary>
    /// 拷贝目录（递归调用）
    /// </summary>
    public static void CopyDir(string srcPath, string dstPath, bool isOverride = true)
    {
        // Any source path ending in .svn is skipped, including the top-level call.
        if (srcPath.EndsWith(".svn")) { return; }
        if (!Directory.Exists(dstPath))
        {
            Directory.CreateDirectory(dstPath);
        }
        foreach (var srcFilePath in Directory.GetFiles(srcPath))
        {
            var fileName = Path.GetFileName(srcFilePath);
            var dstFilePath = Path.Combine(dstPath, fileName);
            // With isOverride false, an existing destination file is kept. When a copy does
            // happen, File.Copy overwrites, because the check above has already decided.
            if (isOverride || !File.Exists(dstFilePath))
            {
                File.Copy(srcFilePath, dstFilePath, true);
            }
        }
        foreach (var path in Directory.GetDirectories(srcPath))
        {
            // Separators are normalized so the last path segment is found with either slash style.
            var srcSubDir = path.Replace("\\", "/");
            var dirName = srcSubDir.Substring(srcSubDir.LastIndexOf("/") + 1);
            var destDir = Path.Combine(dstPath, dirName);
            // Subfolders are copied with the same isOverride as this level.
            CopyDir(srcSubDir, destDir, isOverride);
        }
    }

    /// <summary>
    /// Moves each file according to moveType, recurses into subfolders, then deletes the source
    /// folder recursively. A .svn subfolder returns early from its recursive call and is then
    /// removed together with its parent instead of being moved.
    /// </summary>
    public static void MoveDir(string srcPath, string dstPath, MoveDirType moveType)
    {
        if (srcPath.EndsWith(".svn")) { return; }

        if (!Directory.Exists(dstPath)) { Directory.CreateDirectory(dstPath); }

        foreach (var srcFilePath in Directory.GetFiles(srcPath))
        {
            var fileName = Path.GetFileName(srcFilePath);
            var dstFilePath = Path.Combine(dstPath, fileName);
            var fileExisted = File.Exists(dstFilePath);
            if (fileExisted)
            {
                if (moveType == MoveDirType.OverrideSame)
                {
                    File.Delete(dstFilePath);
                }
                else if (moveType == MoveDirType.SkipSame)
                {
                    continue;
                }
                else if (moveType == MoveDirType.AssertNoSame)
                {
                    throw new Exception("assert false, same file existed: " + dstFilePath + ", srcPath: " + srcPath);
                }
                else
                {
                    // moveType is only examined when a name clash occurs, so an unlisted value
                    // throws at the first clash, after earlier files have already been moved.
                    throw new Exception("no moveType: " + moveType);
                }
            }

            File.Move(srcFilePath, dstFilePath);
        }

        foreach (var path in Directory.GetDirectories(srcPath))
        {
            var srcSubDir = path.Replace("\\", "/");
            var dirName = srcSubDir.Substring(srcSubDir.LastIndexOf("/") + 1);
            var destDir = Path.Combine(dstPath, dirName);
            MoveDir(srcSubDir, destDir, moveType);
        }

        // Runs after all files and subfolders have been moved, so normally only empty folders and
        // skipped .svn content remain. With SkipSame, the skipped source files are deleted here
        // too.
        Directory.Delete(srcPath, true);
    }

    public static float GetDirSize(string dirPath)
    {
        if (Directory.Exists(dirPath))
        {
            long size = GetDirSize(new DirectoryInfo(dirPath));
            // Converts bytes to megabytes; for example, 3,145,728 bytes gives 3.0. A missing
            // folder gives 0.
            return size / 1024f / 1024f;
        }
        return 0;
    }

    /// <summary>
    /// Sums the file lengths, in bytes, in this folder and all of its subfolders recursively.
    /// </summary>
    static long GetDirSize(DirectoryInfo d)
    {
        long size = 0;
        FileInfo[] fis = d.GetFiles();
        foreach (FileInfo fi in fis)
        {
            size += fi.Length;
        }
        DirectoryInfo[] dis = d.GetDirectories();
        foreach (DirectoryInfo di in dis)
        {
            size += GetDirSize(di);
        }
        return size;
    }

    /// <summary>
    /// 过滤无用的BOM文件头
    /// </summary>
    public static byte[] FilterBOM(byte[] bytes)
    {
        // null and input shorter than three bytes pass through unchanged. Otherwise the first
        // three bytes are dropped when they are EF BB BF, the UTF-8 byte order mark.
        if (bytes is null) { return null; }
        if (bytes.Length < 3) { return bytes; }
        if (bytes[0] == 0xef && bytes[1] == 0xbb && bytes[2] == 0xbf)
        {
            //有UTF8BOM文件头
            var newbytes = new byte[bytes.Length - 3];
            Array.Copy(bytes, 3, newbytes, 0, newbytes.Length);
            return newbytes;
        }
        return bytes;
    }

    public static string FilterBOM(string text)
    {
        // A leading U+FEFF character encodes to the three BOM bytes, so this round trip through
        // UTF-8 removes it from the text.
        var e = new UTF8Encoding();
        var bytes = e.GetBytes(text);
        bytes = FilterBOM(bytes);
        text = e.GetString(bytes);
        return text;
    }


    /// <summary>
    /// Returning false from the callback stops the whole walk, and ProcessAllFiles then returns
    /// false.
    /// </summary>
    public delegate bool CallBackProcessFile(string fullPath);

    /// <param name="isAsset">是否是基于Assets目录获取的路径，编辑器中需要把绝对路径转为Assets路径</param>
    /// <param name="dirPath"></param>
    /// <param name="callbackProcess"></param>
    public static bool ProcessAllFiles(string dirPath, CallBackProcessFile callbackProcess, bool isAsset = false)
    {
        // Walks depth-first, visiting a folder's files before its subfolders. A missing folder
        // logs an error and returns false, the same result as a callback abort.
        if (!Directory.Exists(dirPath)) { Debug.LogError("没有找到此目录：" + dirPath); return false; }
        foreach (var path in Directory.GetFiles(dirPath))
        {
            string filePath = null;
            if (isAsset)
            {
                // In asset mode, .meta files and names starting with a dot are skipped, and paths
                // are cut to start at the Assets folder.
                if (path.EndsWith(".meta") || Path.GetFileName(path).StartsWith(".")) { continue; }
                filePath = WMUtilPath.FilePathToAssetPath(path);
            }
            else
            {
                filePath = path;
            }
            var ret = callbackProcess(filePath);
            if (!ret) { return false; }
        }
        foreach (var path in Directory.GetDirectories(dirPath))
        {
            // Subfolders ending in .svn or .vscode are never entered, in either mode.
            if (path.EndsWith(".svn") || path.EndsWith(".vscode")) { continue; }
            var ret = ProcessAllFiles(path, callbackProcess, isAsset);
            if (!ret) { return false; }
        }
        return true;
    }

    public static string GetMD5HashFromFileIO(string filePath)
    {
        try
        {
            // A missing file gives null, and any other failure is rethrown with the original
            // message. The digest is written as two lowercase hex digits per byte, 32 characters
            // in all.
            if (!File.Exists(filePath)) { return null; }
            MD5CryptoServiceProvider md5 = new MD5CryptoServiceProvider();
            FileStream file = new FileStream(filePath, System.IO.FileMode.Open);
            byte[] retVal = md5.ComputeHash(file);
            file.Close();

            StringBuilder sb = new StringBuilder();
            for (int i = 0; i < retVal.Length; i++)
            {
                sb.Append(retVal[i].ToString("x2"));
            }
            return sb.ToString();
        }
        catch (Exception ex)
        {
            throw new Exception("get md5 failed: " + ex.Message);
        }
    }

    public static string GetMD5HashFromBytes(byte[] bytes)
    {
        try
        {
            // null input gives null, while an empty array still produces the digest of zero bytes.
            if (bytes == null) { return null; }
            MD5CryptoServiceProvider md5 = new MD5CryptoServiceProvider();
            byte[] retVal = md5.ComputeHash(bytes);

            StringBuilder sb = new StringBuilder();
            for (int i = 0; i < retVal.Length; i++)
            {
                sb.Append(retVal[i].ToString("x2"));
            }
            return sb.ToString();
        }
        catch (Exception ex)
        {
            throw new Exception("get md5 failed: " + ex.Message);
        }
    }

    /// <summary>
    /// MoveDir consults this only when a file of the same name already exists at the destination.
    /// </summary>
    public enum MoveDirType
    {
        OverrideSame,//覆盖相同名称文件
        SkipSame,//跳过相同名称文件
        AssertNoSame,//相同名称直接抛异常
    }

}
