/*
 * Tests the file and path helpers WMUtilFile and WMUtilPath inside a per-test temp folder. They
 * cover UTF-8 reads and writes with and without encryption, replacing and moving files, and
 * copying, moving, resetting and measuring folder trees. They also cover walking a tree with a
 * callback, BOM stripping, MD5 digests, and bundle and download paths built from asset paths.
 * Failure shows up as null, false, zero or a thrown exception, depending on the helper.
 */
using System;
using System.IO;
using System.Linq;
using System.Text;
using UnityEngine;
using Xunit;

public class FileTests : EngineTest
{
    /// <summary>
    /// All files in these tests live under Temp, which the base class deletes after each test.
    /// </summary>
    string P(string rel) { return Path.Combine(Temp, rel); }

    [Fact]
    public void TextRoundTripsWithAndWithoutEncryption()
    {
        // The folder a does not exist yet, so the write must create it on the way.
        Assert.True(WMUtilFile.IOWriteUTF8(P("a/plain.txt"), "明文 text"));
        Assert.Equal("明文 text", WMUtilFile.IOReadUTF8(P("a/plain.txt")));
        Assert.True(WMUtilFile.IOWriteUTF8(P("secret.txt"), "明文 text", true));
        // With encryption on, the plain word must not appear in the stored bytes, and both the IO
        // reader and the WWW reader undo the encryption when passed true.
        Assert.DoesNotContain("text", Encoding.UTF8.GetString(File.ReadAllBytes(P("secret.txt"))));
        Assert.Equal("明文 text", WMUtilFile.IOReadUTF8(P("secret.txt"), true));
        Assert.Equal("明文 text", WMUtilFile.WWWReadText(P("secret.txt"), true));
        Assert.Equal("明文 text", WMUtilFile.WWWReadText("file://" + P("a/plain.txt")));
        // A missing file gives null from every reader, and the WWW read also writes its error to
        // the log.
        Assert.Null(WMUtilFile.IOReadBytes(P("none.txt")));
        Assert.Null(WMUtilFile.IOReadUTF8(P("none.txt")));
        Assert.Null(WMUtilFile.WWWReadText(P("none.txt"), false, false));
        Assert.True(Logged("WWW读取错误"));
        // A path whose parent is a file cannot be written, and the helper answers false rather
        // than throwing.
        Assert.False(WMUtilFile.IOWriteUTF8(P("a/plain.txt/under-a-file"), "x"));
    }

    [Fact]
    public void FilesMoveAndReplace()
    {
        File.WriteAllText(P("src"), "new");
        File.WriteAllText(P("dst"), "old");
        // The new content lands in dst, dst's old content goes to the backup, and src disappears;
        // with no dst file at all, FileReplace throws an IOException.
        WMUtilFile.FileReplace(P("src"), P("dst"), P("bak"));
        Assert.Equal("new", File.ReadAllText(P("dst")));
        Assert.Equal("old", File.ReadAllText(P("bak")));
        Assert.False(File.Exists(P("src")));
        WMUtilFile.FileMove(P("bak"), P("dst"));
        Assert.Equal("old", File.ReadAllText(P("dst")));
        Assert.False(File.Exists(P("bak")));
        Assert.ThrowsAny<IOException>(() => WMUtilFile.FileReplace(P("src"), P("nothing"), P("bak")));
    }

    /// <summary>
    /// The fixture holds a top file, a file in sub and a .svn folder under sub, and copies are
    /// expected to skip the .svn folder.
    /// </summary>
    void Tree(string root)
    {
        Directory.CreateDirectory(Path.Combine(root, "sub/.svn"));
        File.WriteAllText(Path.Combine(root, "top.txt"), "top");
        File.WriteAllText(Path.Combine(root, "sub/inner.txt"), "inner");
        File.WriteAllText(Path.Combine(root, "sub/.svn/entries"), "svn");
    }

    [Fact]
    public void FoldersCopyMoveResetAndMeasure()
    {
        Tree(P("tree"));
        Directory.CreateDirectory(P("copy"));
        File.WriteAllText(P("copy/top.txt"), "kept");
        // With isOverride false, an existing file keeps its content while missing files are still
        // copied.
        WMUtilFile.CopyDir(P("tree"), P("copy"), false);
        Assert.Equal("kept", File.ReadAllText(P("copy/top.txt")));
        Assert.Equal("inner", File.ReadAllText(P("copy/sub/inner.txt")));
        Assert.False(Directory.Exists(P("copy/sub/.svn")));
        File.WriteAllText(P("copy/sub/inner.txt"), "kept");
        WMUtilFile.CopyDir(P("tree"), P("copy"), false);
        Assert.Equal("kept", File.ReadAllText(P("copy/sub/inner.txt")));   // subfolders keep isOverride
        // The default overwrites, so top.txt gets the source text back.
        WMUtilFile.CopyDir(P("tree"), P("copy"));
        Assert.Equal("top", File.ReadAllText(P("copy/top.txt")));

        File.WriteAllText(P("copy/top.txt"), "kept");
        // Each successful move removes its source folder. SkipSame keeps the target's edited
        // top.txt, OverrideSame replaces it, and AssertNoSame into a folder that already has the
        // same files throws.
        WMUtilFile.MoveDir(P("copy"), P("moved"), WMUtilFile.MoveDirType.AssertNoSame);
        Assert.False(Directory.Exists(P("copy")));
        Tree(P("tree2"));
        WMUtilFile.MoveDir(P("tree2"), P("moved"), WMUtilFile.MoveDirType.SkipSame);
        Assert.Equal("kept", File.ReadAllText(P("moved/top.txt")));
        Assert.False(Directory.Exists(P("tree2")));
        Tree(P("tree3"));
        WMUtilFile.MoveDir(P("tree3"), P("moved"), WMUtilFile.MoveDirType.OverrideSame);
        Assert.Equal("top", File.ReadAllText(P("moved/top.txt")));
        Tree(P("tree4"));
        // Assert.Throws matches the exact type, so MoveDir must throw Exception itself, not a
        // subclass.
        Assert.Throws<Exception>(() => WMUtilFile.MoveDir(P("tree4"), P("moved"), WMUtilFile.MoveDirType.AssertNoSame));

        // 3 × 1024 × 1024 bytes is 3 MB, so the size is reported in megabytes. The small text
        // files add only a few bytes, hence the bound of 3.001, and a missing folder measures 0.
        File.WriteAllBytes(P("moved/big"), new byte[3 * 1024 * 1024]);
        Assert.InRange(WMUtilFile.GetDirSize(P("moved")), 3f, 3.001f);
        Assert.Equal(0, WMUtilFile.GetDirSize(P("none")));
        // ResetDir empties an existing folder and creates a missing one.
        WMUtilFile.ResetDir(P("moved"));
        Assert.Empty(Directory.GetFileSystemEntries(P("moved")));
        WMUtilFile.ResetDir(P("fresh"));
        Assert.True(Directory.Exists(P("fresh")));
    }

    [Fact]
    public void WalksBomAndDigests()
    {
        Tree(P("Assets/Game"));
        File.WriteAllText(P("Assets/Game/top.txt.meta"), "meta");
        File.WriteAllText(P("Assets/Game/.hidden"), "h");
        var seen = new System.Collections.Generic.List<string>();
        // With true, the callback receives paths from Assets onward, written with forward slashes.
        // The .meta and hidden files and the .svn folder's file are skipped, and the top file
        // comes before the subfolder's.
        Assert.True(WMUtilFile.ProcessAllFiles(P("Assets"), p => { seen.Add(p); return true; }, true));
        Assert.Equal(new[] { "Assets/Game/top.txt", "Assets/Game/sub/inner.txt" }, seen.ToArray());
        int calls = 0;
        // A false from the callback stops the walk: the second call returns false, so only two
        // calls happen and the walk reports false; a missing root also reports false.
        Assert.False(WMUtilFile.ProcessAllFiles(P("Assets"), p => ++calls < 2));
        Assert.Equal(2, calls);
        Assert.False(WMUtilFile.ProcessAllFiles(P("none"), p => true));

        // Only the full three-byte EF BB BF prefix is removed; shorter partial prefixes come back
        // unchanged, and null stays null.
        Assert.Equal(new byte[] { 65 }, WMUtilFile.FilterBOM(new byte[] { 0xef, 0xbb, 0xbf, 65 }));
        Assert.Equal("A", WMUtilFile.FilterBOM("\uFEFFA"));
        Assert.Null(WMUtilFile.FilterBOM((byte[])null));
        Assert.Equal(new byte[] { 0xef }, WMUtilFile.FilterBOM(new byte[] { 0xef }));
        Assert.Equal(new byte[] { 0xef, 0xbb, 65 }, WMUtilFile.FilterBOM(new byte[] { 0xef, 0xbb, 65 }));

        File.WriteAllText(P("abc"), "abc");
        // The expected value is the standard MD5 digest of the bytes abc, in lowercase hex. The
        // file form and the byte form agree, and a missing file or null bytes give null.
        Assert.Equal("900150983cd24fb0d6963f7d28e17f72", WMUtilFile.GetMD5HashFromFileIO(P("abc")));
        Assert.Equal("900150983cd24fb0d6963f7d28e17f72", WMUtilFile.GetMD5HashFromBytes(Encoding.UTF8.GetBytes("abc")));
        Assert.Null(WMUtilFile.GetMD5HashFromFileIO(P("none")));
        Assert.Null(WMUtilFile.GetMD5HashFromBytes(null));
    }

    [Fact]
    public void PathsOfBundlesAndDownloads()
    {
        // Names are lowercased and start with the root's last folder name. Files under MP4 keep
        // their own name and extension, scenes get their folder plus unity, and all other files
        // are named after the first folder below the root with .ab. A root without a trailing
        // separator, or one that does not contain the asset, gives null; backslashes in the root
        // are accepted.
        Assert.Equal("resourceshot_mp4_intro.mp4", WMUtilPath.GetBundleNameByAssetPath("Assets/ResourcesHot/", "Assets/ResourcesHot/MP4/intro.mp4"));
        Assert.Equal("resourceshot_ui.ab", WMUtilPath.GetBundleNameByAssetPath("Assets\\ResourcesHot\\", "Assets/ResourcesHot/UI/Login/btn.png"));
        Assert.Equal("resourceshot_.ab", WMUtilPath.GetBundleNameByAssetPath("Assets/ResourcesHot/", "Assets/ResourcesHot/a.png"));
        Assert.Equal("resourceshot_scenes_unity.ab", WMUtilPath.GetBundleNameByAssetPath("Assets/ResourcesHot/", "Assets/ResourcesHot/Scenes/Main.unity"));
        Assert.Null(WMUtilPath.GetBundleNameByAssetPath("Assets/ResourcesHot", "Assets/ResourcesHot/a.png"));
        Assert.Null(WMUtilPath.GetBundleNameByAssetPath("Assets/Other/", "Assets/ResourcesHot/a.png"));
        // The MP4 URL is the full local path of its bundle inside the download folder under
        // persistentDataPath.
        Assert.Equal(Path.GetFullPath(Application.persistentDataPath + "/WMAssetBundles/resourceshot_mp4_intro.mp4"), WMUtilPath.GetMP4LocalUrl("intro"));
        Assert.Equal(Application.persistentDataPath + "/WMAssetBundles", WMUtilPath.BundleDownloadDir);
        Assert.Equal(Application.streamingAssetsPath + "/config_build_public.ini", WMUtilPath.GetPublicBuildConfig(false));
        // Only the part from Assets onward is kept, and a path without an Assets folder gives
        // null.
        Assert.Equal("Assets\\UI\\a.png", WMUtilPath.FilePathToAssetPath("C:\\proj\\Assets\\UI\\a.png"));
        Assert.Null(WMUtilPath.FilePathToAssetPath("/tmp/x.png"));
        // These getters are expected to throw exactly Exception in this environment.
        Assert.Throws<Exception>(() => WMUtilPath.GetStreamAssetsPathIO());
        Assert.Throws<Exception>(() => WMUtilPath.BundleBuildDir);
    }
}
