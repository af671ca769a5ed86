// Stands in for NativeGallery and NativeShare (the phone's gallery and share sheet): plain; permission is granted, nothing leaves the program, what was asked is kept.
using System.Collections.Generic;
using UnityEngine;

public static class NativeGallery
{
    public enum Permission { Denied = 0, Granted = 1, ShouldAsk = 2 }
    public delegate void MediaSaveCallback(bool success, string path);

    /// <summary>(album, file name) of every image handed over.</summary>
    public static readonly List<KeyValuePair<string, string>> Saved = new List<KeyValuePair<string, string>>();

    public static Permission CheckPermission() => Permission.Granted;
    public static Permission RequestPermission() => Permission.Granted;

    public static Permission SaveImageToGallery(Texture2D image, string album, string filename, MediaSaveCallback callback = null)
    {
        Saved.Add(new KeyValuePair<string, string>(album, filename));
        callback?.Invoke(true, album + "/" + filename);
        return Permission.Granted;
    }
}

public class NativeShare
{
    /// <summary>The last share that was asked for.</summary>
    public static NativeShare LastShared { get; private set; }

    public readonly List<string> Files = new List<string>();
    public string Title { get; private set; }
    public string Subject { get; private set; }
    public string Text { get; private set; }

    public NativeShare AddFile(string filePath, string mime = null) { if (!string.IsNullOrEmpty(filePath)) Files.Add(filePath); return this; }
    public NativeShare SetTitle(string title) { Title = title; return this; }
    public NativeShare SetSubject(string subject) { Subject = subject; return this; }
    public NativeShare SetText(string text) { Text = text; return this; }
    public void Share() => LastShared = this;
}
