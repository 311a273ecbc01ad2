/*
 * Stores objects in PlayerPrefs as Base64 text of their BinaryFormatter bytes and reads them back
 * through one shared formatter.
 */
using System.Runtime.Serialization.Formatters.Binary;
using System.IO;
using UnityEngine;

public class PlayerPrefsSerializer
{
    public static BinaryFormatter bf = new BinaryFormatter();

    public static void Save(string prefKey, object serializableObject)
    {
        MemoryStream memoryStream = new MemoryStream();

        bf.Serialize(memoryStream, serializableObject);

        string savedString = System.Convert.ToBase64String(memoryStream.ToArray());

        PlayerPrefs.SetString(prefKey, savedString);
    }

    /// <summary>
    /// Returns null when the key is missing or holds an empty string, since GetString then yields
    /// the empty default.
    /// </summary>
    public static object Load(string prefKey)
    {
        string savedString = PlayerPrefs.GetString(prefKey, string.Empty);

        if (savedString == string.Empty)
            return null;

        MemoryStream memoryStream = new MemoryStream(System.Convert.FromBase64String(savedString));

        return bf.Deserialize(memoryStream);
    }

    /// <summary>
    /// A missing key gives default(T), boxed because the return type is object; a stored value of
    /// another type makes the cast throw InvalidCastException.
    /// </summary>
    public static object Load<T>(string prefKey)
    {
        if (!PlayerPrefs.HasKey(prefKey))
            return default(T);

        string savedString = PlayerPrefs.GetString(prefKey);

        MemoryStream memoryStream = new MemoryStream(System.Convert.FromBase64String(savedString));

        T returnValue = (T)bf.Deserialize(memoryStream);

        return returnValue;
    }
}
