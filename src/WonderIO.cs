using System;
using System.IO;
using System.Xml.Serialization;
using UnityEngine;

/// <summary>
/// Files under Application.persistentDataPath, named as given. Objects are stored as XML
/// (XmlSerializer: public fields, public parameterless constructors), images as PNG.
/// </summary>
public static class WonderIO {

    private static string GetPath (string fileName) {
        return Path.Combine(Application.persistentDataPath, fileName);
    }

    public static bool FileExists (string fileName) {
        return File.Exists(GetPath(fileName));
    }

    /// <summary>
    /// Returns null when the file is missing or cannot be read as a T.
    /// </summary>
    public static T LoadObject<T> (string fileName) where T : class {
        try {
            using (FileStream stream = File.OpenRead(GetPath(fileName))) {
                XmlSerializer serializer = new XmlSerializer(typeof(T));
                return serializer.Deserialize(stream) as T;
            }
        } catch (Exception e) {
            Debug.LogWarning("Failed to load " + fileName + ": " + e.Message);
            return null;
        }
    }

    /// <summary>
    /// The whole object is written to memory first, so a failure never leaves a half-written file.
    /// </summary>
    public static bool SaveObject<T> (T obj, string fileName) {
        try {
            byte[] bytes;
            using (MemoryStream memory = new MemoryStream()) {
                XmlSerializer serializer = new XmlSerializer(typeof(T));
                serializer.Serialize(memory, obj);
                bytes = memory.ToArray();
            }
            Directory.CreateDirectory(Application.persistentDataPath);
            File.WriteAllBytes(GetPath(fileName), bytes);
            return true;
        } catch (Exception e) {
            Debug.LogError("Failed to save " + fileName + ": " + e.Message);
            return false;
        }
    }

    public static void DeleteFile (string fileName) {
        File.Delete(GetPath(fileName));
    }

    public static bool SaveImagePNG (Texture2D texture, string fileName) {
        try {
            Directory.CreateDirectory(Application.persistentDataPath);
            File.WriteAllBytes(GetPath(fileName), texture.EncodeToPNG());
            return true;
        } catch (Exception e) {
            Debug.LogError("Failed to save image " + fileName + ": " + e.Message);
            return false;
        }
    }

    /// <summary>
    /// Returns null when the file is missing or is not an image.
    /// </summary>
    public static Texture2D LoadImage (string fileName) {
        if (!FileExists(fileName)) {
            return null;
        }

        Texture2D texture = new Texture2D(2, 2);
        if (texture.LoadImage(File.ReadAllBytes(GetPath(fileName)))) {
            return texture;
        }
        return null;
    }

}
