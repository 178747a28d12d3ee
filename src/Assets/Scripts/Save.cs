/*
 * Keeps game progress in a static SaveDate and stores it as JSON under
 * Application.persistentDataPath. LoadLocalStageData must run first: it creates defaults and then
 * either writes them to a new folder or reads the saved file over them.
 */
using System.IO;
using UnityEngine;

public class Save : MonoBehaviour
{
    string MyJson;
    /// <summary>
    /// Static, so other scripts read and change progress through Save.sa.
    /// </summary>
    public static Save.SaveDate sa;
    string GetPath()
    {
        return(Application.persistentDataPath + "/" + FileName + "/");
    }
    string DateName = "SaveDate";
    string FileName = "SaveFile";

    public void LoadLocalStageData()
    {
        sa = new SaveDate();
        string Path = GetPath();
        if (!System.IO.Directory.Exists(Path))
        {
            System.IO.Directory.CreateDirectory(Path);
            MyJson = JsonUtility.ToJson(sa);
            SaveToLocal();
        }
        else
        {
            LoadFromLocal();
        }
    }

    public void SaveToLocal()
    {
        MyJson = JsonUtility.ToJson(sa);
        System.IO.File.WriteAllText(GetPath() + DateName + ".json", MyJson);
    }

    public void LoadFromLocal()
    {
        string data = System.IO.File.ReadAllText(GetPath() + DateName + ".json");
        sa = JsonUtility.FromJson<SaveDate>(data);
    }

    void Update()
    {
        
    }
    public class SaveDate
    {
        public int Level = 1;//レベル
        public bool Play = false;//会話の許可
        public int chapter = 1;//チャプター1

        /// <summary>
        /// Defaults are two stats at 50 and both weapon levels at 0.
        /// </summary>
        public int[] status = new int[]{50, 50};
        public int[] weapon = new int[2];
        public int exp = 10;
        public int money;
    }
}
