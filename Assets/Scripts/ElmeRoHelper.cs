using System.IO;
using UnityEngine;

/// <summary>
/// File names of the bookshelf's textures (by texture type, resolution and locale), and the file moves of its downloads.
/// A book or brick is named prefix + locale + size (book_en_x2.png, book_x2.png for the default locale); an icon is icon.png.
/// </summary>
public static class ElmeRoHelper
{
    public static string GetFileTypePrefix(ElmeRo.TextureType type)
    {
        // The enum name in lower case, for example Icon gives "icon".
        return type.ToString().ToLowerInvariant();
    }

    public static string GetLocaleFileSuffix(ElmeRo.Locale locale)
    {
        // Default and invalid locales add nothing, which yields the locale-free file such as
        // book_x2.png.
        if (locale == ElmeRo.Locale.DefaultLocale || locale == ElmeRo.Locale.InvalidLocale)
        {
            return string.Empty;
        }
        return locale.ToString();
    }

    public static string GetAssetSizeFileSuffix(ElmeRo.AssetSize size)
    {
        // For example, x2 gives "_x2".
        return "_" + size.ToString();
    }

    public static ElmeRo.Locale GetCurrentLocale()
    {
        return Localization.Lang == Localization.Language.Russian ? ElmeRo.Locale._ru : ElmeRo.Locale._en;
    }

    public static ElmeRo.AssetSize GetCurrentResolution()
    {
        // A height of 1536 or more gives x4, 768 to 1535 gives x2, and below that x1. For example,
        // 1080 gives x2.
        if (Screen.height >= 1536)
        {
            return ElmeRo.AssetSize.x4;
        }
        return Screen.height >= 768 ? ElmeRo.AssetSize.x2 : ElmeRo.AssetSize.x1;
    }

    public static string GetItemTextureFileName(ElmeRo.TextureType type)
    {
        return GetItemTextureFileName(type, GetCurrentResolution(), GetCurrentLocale());
    }

    public static string GetItemTextureFileName(ElmeRo.TextureType type, ElmeRo.AssetSize size, ElmeRo.Locale locale)
    {
        // An icon is a single file for every locale and resolution.
        if (type == ElmeRo.TextureType.Icon)
        {
            return GetFileTypePrefix(type) + ".png";
        }
        return GetFileTypePrefix(type) + GetLocaleFileSuffix(locale) + GetAssetSizeFileSuffix(size) + ".png";
    }

    // Moves srcDir/srcFile, or else srcDir/srcDefaultFile, into dstDir under its own name.
    public static void MoveFile(string srcFile, string srcDefaultFile, string srcDir, string dstDir)
    {
        MoveFile(File.Exists(srcDir + srcFile) ? srcFile : srcDefaultFile, srcDir, dstDir);
    }

    public static void MoveFile(string srcFile, string srcDir, string dstDir)
    {
        MoveFileIfExists(srcDir + srcFile, dstDir + srcFile, dstDir);
    }

    public static void MoveFileIfExists(string src, string dst, string dstDir)
    {
        // Nothing happens when src is missing. Otherwise dstDir is created if needed and any file
        // already at dst is overwritten.
        if (!File.Exists(src))
        {
            return;
        }
        Directory.CreateDirectory(dstDir);
        File.Move(src, dst, true);
    }

    public static void DeleteDir(string dir)
    {
        if (Directory.Exists(dir))
        {
            Directory.Delete(dir, true);
        }
    }
}
