/*
 * Tracks, per level, the most apples ever collected and whether the level is unlocked, and draws
 * the apple counter for the current level. Awake builds the save path and loads the records
 * through Archiver. It rebuilds defaults when loading fails or the level count differs. Start
 * gathers the scene's apples and subscribes to the player reaching the house. When that event
 * fires, the score is raised if beaten, the next level is unlocked and the whole list is written
 * back to disk. The nested ScoreData and Datas types carry the records through binary
 * serialization under fixed key names.
 */
using UnityEngine;
using LanreTec;
using System.Collections.Generic;
using System.Linq;
using System;
using System.Runtime.Serialization;

public class ScoreManager : MonoBehaviour {

    /// <summary>
    /// One level's record. The key names written in GetObjectData must match those read in the
    /// deserialization constructor, or loading an existing save fails.
    /// </summary>
    [Serializable]
    public class ScoreData : ISerializable
    {
        /// <summary>
        /// Stamped into every record made by the three-argument constructor, so saved data carries
        /// a format number; the parameterless constructor leaves iVersion at zero.
        /// </summary>
        static int iCurrentVersion = 1;

        public int iVersion;
        public int iLevelIdx;
        public int nAppleGot;
        public bool bUnlocked;

        public ScoreData()
        {        
        }

        public ScoreData(int levelIdx, int appleGot, bool unlocked)
        {
            this.iVersion = ScoreData.iCurrentVersion;
            this.iLevelIdx = levelIdx;
            this.nAppleGot = appleGot;
            this.bUnlocked = unlocked;
        }

        /// <summary>
        /// Called by the binary formatter when reading a save; a missing key makes the Get calls
        /// throw, which Archiver.Load reports as a failed load.
        /// </summary>
        public ScoreData(SerializationInfo info, StreamingContext ctxt)
        {
            this.iVersion = info.GetInt32("currentVersion");
            this.iLevelIdx = info.GetInt32("levelIdx");
            this.nAppleGot = info.GetInt32("nApple");
            this.bUnlocked = info.GetBoolean("bUnlocked");
        }

        public override string ToString()
        {
            return "{"
                + " iLevelIdx : " + this.iLevelIdx
                + ", nAppleGot : " + this.nAppleGot
                + ", bUnlocked : " + this.bUnlocked
                + " }"
                ;
        }

        public void GetObjectData(SerializationInfo info, StreamingContext context)
        {
            info.AddValue("currentVersion", this.iVersion);
            info.AddValue("levelIdx", this.iLevelIdx);
            info.AddValue("nApple", this.nAppleGot);
            info.AddValue("bUnlocked", this.bUnlocked);
        }
    }
      
    /// <summary>
    /// The container that is actually saved; the whole list is stored under a single key.
    /// </summary>
    [Serializable]
    public class Datas : ISerializable
    {
        List<ScoreData> listSD;

        public Datas()
        {
            listSD = new List<ScoreData>();
        }

        public Datas(SerializationInfo info, StreamingContext ctxt)
        {
            // The as cast leaves the list null if the stored value is not a List<ScoreData>.
            this.listSD = info.GetValue("ScoreDataList", typeof(List<ScoreData>)) as List<ScoreData>;
        }

        public List<ScoreData> List
        {
            get { return listSD; }
            set { listSD = value; }
        }

        public void GetObjectData(SerializationInfo info, StreamingContext context)
        {
            info.AddValue("ScoreDataList", this.listSD, typeof(List<ScoreData>));
        }

        /// <summary>
        /// Returns the first record with that level index, or null when none matches.
        /// </summary>
        public ScoreData FindByLevelIdx(int iLevelIdx)
        {
            return listSD.Find(obj => (obj.iLevelIdx == iLevelIdx));
        }
    }

    string path;
    static string filename = "apple.dat";
    /// <summary>
    /// Number of levels; a loaded save with a different record count is discarded and replaced by
    /// fresh defaults.
    /// </summary>
    static int nbLevel = 3;
    Datas scoreDatas;
    public Datas ScoreList { get { return scoreDatas; } }

    public CharacterController2D player;

    public int iCurrentLevelIdx;

    public GUIElem apple;
    public float vAppleSpace;

    public Texture2D appleFullTex;
    public Texture2D appleEmptyTex;

    /// <summary>
    /// Every object tagged Apple in the scene, gathered once in Start, so apples created later are
    /// not shown by the counter.
    /// </summary>
    GameObject[] applesList;

    void Awake()
    {
        this.path = Application.persistentDataPath + "/" + filename;
        Debug.Log("[ScoreManager] Load data from path : '" + this.path + "'");
        // LoadScore returns false both when the file is missing and when it cannot be read, so a
        // first run falls through to defaults.
        if (!LoadScore() || scoreDatas.List.Count != nbLevel)
        {
            InitializeScore();
        }
    }

    void InitializeScore()
    {
        scoreDatas = new Datas();
        for (var i = 0; i < nbLevel; i++)
        {
            // Each level starts with zero apples and only level 0 is unlocked; with three levels
            // this gives (0,0,true), (1,0,false), (2,0,false).
            scoreDatas.List.Add(new ScoreData(i, 0, (i == 0)));
        }
    }

    void Start()
    {
        applesList = GameObject.FindGameObjectsWithTag("Apple");

        if (player != null)
        {
            player.OnHouseReached += OnLevelFinished;  
        }
    }

    void OnLevelFinished(CharacterController2D sender)
    {
        // The score is recorded before SaveScore so the file holds the new best; the last level
        // has no successor to unlock.
        ChangeScore(iCurrentLevelIdx, GetNbApplesCollected(sender));
        if (iCurrentLevelIdx + 1 < nbLevel)
        {
            UnlockLevel(iCurrentLevelIdx + 1);
        }
        SaveScore();
    }

    private int GetNbApplesCollected(CharacterController2D c)
    {
        var collectedItems = c.CollectedItems;
        int nNbApple = 0;
        foreach (GameObject gob in collectedItems)
        {
            // Counts only collected objects that still exist and are tagged Apple; destroyed
            // entries appear as null and are skipped.
            if (gob != null && gob.tag == "Apple")
            {
                nNbApple++;
            }
        }
        return nNbApple;
    }

    public bool LoadScore()
    {
        bool ok;
        string errMsg;
        scoreDatas = Archiver.Load<Datas>(this.path, out ok, out errMsg);
        if (!ok)
        {
            Debug.Log("Error : " + errMsg);
        }
        // Success is judged by having data, not by ok: a missing file gives ok true but null data.
        return (scoreDatas != null);
    }

    public void SaveScore()
    {
        bool ok;
        string errMsg;
        Archiver.Save<Datas>(scoreDatas, this.path, out ok, out errMsg);
        if (!ok)
        {
            Debug.Log("Error : " + errMsg);
        }
    }

    public bool ChangeScore(int iLevelIdx, int nAppleGot)
    {
        // Only raises the stored count, so replaying a level with fewer apples keeps the best;
        // returns false when no record has that index.
        ScoreData sd = scoreDatas.List.Find(obj => (obj.iLevelIdx == iLevelIdx));
        if (sd != null)
        {
            if (sd.nAppleGot < nAppleGot)
            {
                sd.nAppleGot = nAppleGot;
            }
            return true;
        }
        return false;
    }

    public bool UnlockLevel(int levelToUnlock)
    {
        ScoreData sd = scoreDatas.List.Find(obj => (obj.iLevelIdx == levelToUnlock));
        if (sd != null)
        {
            sd.bUnlocked = true;
            return true;
        }
        return false;
    }

    void OnGUI()
    {
        DisplayApples();   
    }

    public Vector2 GetNextApplePosition()
    {
        Rect rectApple = apple.GetGUIRect();
        // Shifts right one slot per caught apple, a slot being the apple width plus vAppleSpace
        // widths; width 32, vAppleSpace 0.25 and two caught give x + 80, the slot of the next
        // empty icon.
        rectApple.x += (vAppleSpace + 1) * rectApple.width * applesList.Count(n => n.GetComponent<CollectibleItem>().catched);
        return new Vector2(rectApple.x, rectApple.y);
    }

    private void DisplayApples()
    {
        Rect rectApple = apple.GetGUIRect();
        // OrderBy puts false before true and Reverse flips that, so caught apples are drawn first:
        // full icons on the left, empty ones after, matching GetNextApplePosition.
        foreach(GameObject appleGO in applesList.OrderBy(n => n.GetComponent<CollectibleItem>().catched).Reverse())
        {      
            if (appleGO.GetComponent<CollectibleItem>().catched)
            {
                GUI.DrawTexture(rectApple, appleFullTex);
            }
            else
            {
                GUI.DrawTexture(rectApple, appleEmptyTex);
            }
            rectApple.x += (vAppleSpace + 1) * rectApple.width;
        }
    }
}
