/*
 * Keeps a key-value Hashtable in a file under Application.persistentDataPath, written with
 * BinaryFormatter. Awake reads the file into memory, or creates it holding an empty table.
 * SaveProperty, DeleteProperty and ClearProperties each rewrite the whole file at once.
 * GetProperty reads only the in-memory table, so it never touches the file.
 */
using System.IO;
using System.Collections;
using UnityEngine;
using System.Runtime.Serialization.Formatters.Binary;

public class PersistentData : MonoBehaviour
{
    public string fileName = "cookie";

    private string _filePath;
    private Hashtable _data;
    private BinaryFormatter _formatter;

    /// <summary>
    /// Unity message
    /// </summary>
    private void Awake()
    {
        // Checking for file name
        if (fileName == null || fileName == string.Empty)
        {
            throw new UnityException("File name not defined");
        }

        // Create formatter
        _formatter = new BinaryFormatter();

        // Create File path
        _filePath = Application.persistentDataPath + "/" + fileName;

        FileStream file = null;
        if(Debug.isDebugBuild){
            Debug.Log("Persistent data path: '"+_filePath+"'.");
        }

        // Create new file if not exist
        if (File.Exists(_filePath))
        {
            // Any read failure leaves an empty table, and the stream is still closed below. The
            // file on disk keeps its old bytes until the next save.
            file = File.Open(_filePath, FileMode.Open);
            try
            {
                _data = (Hashtable)_formatter.Deserialize(file);
            }
            catch (System.Exception)
            {
                // A truncated or corrupt file: start again as on a first install.
                _data = new Hashtable();
            }
        }
        else
        {
            _data = new Hashtable();
            file = File.Create(_filePath);
            _formatter.Serialize(file, _data);
        }
        file.Close();
    }

    private void onDestroy()
    {
        _data = null;
        _formatter = null;
    }

    /// <summary>
    /// With force false, an existing key keeps its old value and nothing is written. Otherwise the
    /// key is replaced and the whole table saved. Null keys throw; null values are stored.
    /// </summary>
    public void SaveProperty(string key, object property, bool force = true)
    {
        if (key == null)
        {
            throw new UnityException("Property key is not defined");
        }

        // Check for existance
        if (_data.Contains(key))
        {
            if (force)
            {
                _data.Remove(key);
            }
            else
            {
                return;
            }
        }
        _data.Add(key, property);

        save();
    }

	/// <summary>
	/// Returns null both for a missing key and for a key stored with a null value.
	/// </summary>
	public object GetProperty(string key)
    {
        if (_data.Contains(key))
        {
            return _data[key];
        }
        return null;
	}
    
    /// <summary>
    /// Hashtable.Remove ignores absent keys, but the file is rewritten either way.
    /// </summary>
    public void DeleteProperty(string key)
    {
        _data.Remove(key);
        save();
    }

	public void ClearProperties()
    {
        _data = new Hashtable();
        save();
    }

    private void save()
    {
        // Serialized in memory first, so a failure leaves the file whole and no handle open.
        MemoryStream file = new MemoryStream();
        _formatter.Serialize(file, _data);
        File.WriteAllBytes(_filePath, file.ToArray());
    }

}
