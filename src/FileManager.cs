/*
 * Reads and writes text files at path/sub/name.txt and parses daily card data stored as JSON under
 * persistentDataPath/Daily.
 */
using System;
using System.IO;
using UnityEngine;

public class FileManager
{
    public FileManager()
    {
    }

    public static bool isExistFile(string path, string sub, string name)
    {
        return File.Exists(path + "/" + sub + "/" + name + ".txt");
    }

    public static void CreateFile(string path, string sub, string name, string info)
    {
        if (!Directory.Exists(path + "/" + sub))
        {
            Directory.CreateDirectory(path + "/" + sub);
        }
        StreamWriter sw ;
        FileInfo file = new FileInfo(path + "/" + sub + "/" + name + ".txt");
        // An existing file is left untouched and only logged, so this never overwrites.
        if (!file.Exists)
        {
            sw = file.CreateText();
        }
        else
        {
            Debug.Log("Has Exit");
            return;
        }
        sw.Write(info);      
        sw.Close();
        sw.Dispose();
    }

    public static string LoadFile(string path, string sub, string name)
    {
        StreamReader sr = null;
                try
                {
                    sr = File.OpenText(path + "/" + sub + "/" + name + ".txt");
                }
                catch (Exception)
                {
                    // Any failure to open the file yields an empty string instead of an exception.
                    return string.Empty;
                }  
                string result = sr.ReadToEnd();
                sr.Close();
                sr.Dispose();
                return result;
    }
    public static Deck.CardData[] GetDailyData(Rules.RuleType type,string id)
    {
        // File name is the rule type name, then id, then "True"; for id "3" that is
        // Daily/<type>3True.txt.
        string cardjson = FileManager.LoadFile(Application.persistentDataPath, "Daily", type.ToString() + id+"True");
        return LitJson.JsonMapper.ToObject<Deck.CardData[]>(cardjson);
    }
}
