/*
 * Loads five comma-separated text resources into static tables of rows, so any script can index
 * them as Table[row][column] once Load has run. Each line of a file becomes one string array,
 * split on commas, in file order.
 */
using UnityEngine;
using System.Collections.Generic;
using System.IO;

public class Database : MonoBehaviour {

    public static List<string[]> BDatas = new List<string[]>();
    public static List<string[]> DDatas = new List<string[]>();
    public static List<string[]> EDatas = new List<string[]>();
    public static List<string[]> SDatas = new List<string[]>();
    public static List<string[]> TDatas = new List<string[]>();
    int height = 0;
    string DataFile;

    TextAsset DataLoad;

    public void Load()
    {
        DataFile = "Buki";

        // Resources.Load gives null when the asset is missing, and reading .text then throws.
        DataLoad = Resources.Load(DataFile) as TextAsset;
        StringReader sr = new StringReader(DataLoad.text);
        // Peek returns -1 at the end of the text, so every line is read; a blank line becomes a
        // row with a single empty field.
        while (sr.Peek() > -1)
        {
            string line = sr.ReadLine();
            // Rows are appended to whatever the list already holds, so a second Load adds every
            // row again after the first copy.
            BDatas.Add(line.Split(','));
            height++;
        }

         
        DataFile = "Dungeon";

        DataLoad = Resources.Load(DataFile) as TextAsset;
        sr = new StringReader(DataLoad.text);
        while (sr.Peek() > -1)
        {
            string line = sr.ReadLine();
            DDatas.Add(line.Split(','));
            height++;
        }


        DataFile = "Enemy";

        DataLoad = Resources.Load(DataFile) as TextAsset;
        sr = new StringReader(DataLoad.text);
        while (sr.Peek() > -1)
        {
            string line = sr.ReadLine();
            EDatas.Add(line.Split(','));
            height++;
        }

        DataFile = "Skill";

        DataLoad = Resources.Load(DataFile) as TextAsset;
        sr = new StringReader(DataLoad.text);
        while (sr.Peek() > -1)
        {
            string line = sr.ReadLine();
            SDatas.Add(line.Split(','));
            height++;
        }

        DataFile = "Text";

        DataLoad = Resources.Load(DataFile) as TextAsset;
        sr = new StringReader(DataLoad.text);
        while (sr.Peek() > -1)
        {
            string line = sr.ReadLine();
            TDatas.Add(line.Split(','));
            height++;
        }
    }
}
