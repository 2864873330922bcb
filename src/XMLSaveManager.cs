/*
 * Stores game state in three XML save slots, files SaveData0-2.xml under persistentDataPath,
 * optionally DES-encrypted, and drives the start menu's slot picker. OpenSavesWindow sets the mode
 * flags and calls ShowSaveSlotData. That reads each slot's summary and binds each button to
 * NewSave or LoadSave. Those record the slot, call StartMenu, and then SaveData or LoadData.
 * NewGame, ContinueGame and LoadFromMenu are shared between these calls: they must be set before a
 * slot is picked, and SaveData and LoadSave clear them afterwards.
 */
using I2.Loc;
using System.Collections.Generic;
using System.IO;
using System.Security.Cryptography;
using System.Text;
using System.Xml.Serialization;
using UnityEngine;
using UnityEngine.UI;
using WelbeVel;
using WelbeVel.IAP;
using WelbeVel.IAP.Products;

[System.Serializable]
public class XMLSaveManager : Singleton<XMLSaveManager>
{
    #region XMLSaveData
    [System.Serializable]
    public class DictionarySaveValues
    {
        /// <summary>
        /// One saved record. The slot menu looks records up by Key and reads IntData for "Level"
        /// and "HardCurrency".
        /// </summary>
        public string Key;
        public int DataType;
        public string StringData;
        public int IntData;
        public float FloatData;
    }
    [System.Serializable]
    public class DictionarySaveDataBase
    {
        /// <summary>
        /// This makes the serializer write the list as a SaveData element with one List element per
        /// record.
        /// </summary>
        [XmlArray("SaveData"), XmlArrayItem("List")]
        public List<DictionarySaveValues> SaveData = new List<DictionarySaveValues>();
    }
    [System.Serializable]
    public class SaveLoadStartMenu
    {
        /// <summary>
        /// The buttons and texts are indexed by slot, so each list needs at least three entries for
        /// ShowSaveSlotData.
        /// </summary>
        public GameObject SaveSlotsObject;
        public List<Button> SaveLoadButton = new List<Button>();
        public List<Text> SaveLoadText = new List<Text>();
    }

    /// <summary>
    /// Makes it easier to turn the whole system on and off without having to deal with removing all serialization attributes and keys.
    /// </summary>
    public readonly static bool UseXML = false;
    /// <summary>
    /// The same setting has to be used for reading as for writing, because an encrypted file can't
    /// be parsed as plain XML.
    /// </summary>
    [Header("Only for dev purposes set encryption to false")]
    public bool UseXMLEncryption = true;
    public SaveLoadStartMenu StartMenuSaves;
    public DictionarySaveDataBase XMLSave;

    /// <summary>
    /// Manually selected slot or selected slot by check, play, existing araound shop click
    /// </summary>
    [HideInInspector]
    public int saveSlotIndex = -1;
    /// <summary>
    /// is saving of current game allowed
    /// </summary>
    [HideInInspector]
    public bool MaySave = true;

    [HideInInspector]
    public bool LoadFromMenu;
    [HideInInspector]
    public bool ConvertOldData;
    [HideInInspector]
    public bool ContinueGame;
    [HideInInspector]
    public bool NewGame;
    [HideInInspector]
    public bool EditorLoad;

    protected readonly string sKey = "CHANGEME";
    private bool accountIsLoaded = false;

    private StartMenu startMenu;
    private Account account;

    /// <summary>
    /// Checks if we should check for old data or old complete game data at all, 
    /// if this is set to false it will immediately stop looking for old save data even if it is present. 
    /// Speeding up the finding of the playerprefs used inside the game data manager.
    /// </summary>
    private bool CheckForOldData = true;

    private List<DictionarySaveDataBase> MenuShowSaveData = new List<DictionarySaveDataBase>();

    protected override void Ini()
    {
        // This only runs when UseXML is on and ZPlayerPrefs doesn't yet have
        // "SaveSlotsInitialised".
        if(UseXML && CheckForOldData && !ZPlayerPrefs.HasKey("SaveSlotsInitialised"))
        {
            Debug.Log("Old save found");
            ConvertOldSaveData();
        }
    }

    /// <summary>
    /// Starts a new game in selected slot
    /// </summary>
    /// <param name="saveSlot"></param>
    public void NewSave(int saveSlot)
    {
        saveSlotIndex = saveSlot;

        if (startMenu == null)
        {
            startMenu = FindObjectOfType<StartMenu>();
        }

        // StartMenu is found lazily and told the slot before NewGame is called on it.
        startMenu.saveSlotIndex = saveSlotIndex; // ConvertOldData auto option choice made activated in startmenu

        NewGame = true;
        LoadFromMenu = true;

        StartMenuSaves.SaveSlotsObject.SetActive(false);

        // A slot already marked used takes the true branch. A fresh slot also clears
        // ConvertOldData.
        if (SecurePlayerPrefs.GetInt("Save" + saveSlot.ToString() + "IsUsed", 0) == 1)
        {
            startMenu.NewGame(true, saveSlotIndex);
        }
        else
        {
            ConvertOldData = false;
            startMenu.NewGame(false, saveSlotIndex);
        }

        // NewGame and LoadFromMenu are still set here, so SaveData clears them and calls
        // ResetPlayerPrefs after writing.
        SaveData();
    }

    /// <summary>
    /// Loads selected save slot
    /// </summary>
    /// <param name="saveSlot"></param>
    public void LoadSave(int saveSlot)
    {
        saveSlotIndex = saveSlot;

        if (startMenu == null)
        {
            startMenu = FindObjectOfType<StartMenu>();
        }

        LoadFromMenu = true;
        StartMenuSaves.SaveSlotsObject.SetActive(false);
        LoadData();
        startMenu.Continue();


        // If the menu flags are still set after the start menu continues, they are reset so that a
        // later SaveData doesn't treat this as a new game.
        if (LoadFromMenu)
        {
            LoadFromMenu = false;
            NewGame = false;
            ContinueGame = false;
        }
    }

    public void SaveData()
    {
        // The account save runs only for a chosen slot in a new game. MaySave stays false until
        // the file has been written.
        if (UseXML && saveSlotIndex >= 0 && NewGame)
        {
            MaySave = false;
            Account.Instance.Save();
        }

        XmlSerializer serializer = new XmlSerializer(typeof(DictionarySaveDataBase));

        // FileMode.Create replaces any existing file for this slot.
        FileStream stream = new FileStream(Path.Combine(Application.persistentDataPath, "SaveData" + saveSlotIndex + ".xml"), FileMode.Create);

        DESCryptoServiceProvider cryptic = new DESCryptoServiceProvider();

        // The ASCII bytes of sKey serve as both key and IV, so sKey must be 8 characters, the size
        // DES takes.
        cryptic.Key = ASCIIEncoding.ASCII.GetBytes(sKey);
        cryptic.IV = ASCIIEncoding.ASCII.GetBytes(sKey);

        ICryptoTransform desencrypt = cryptic.CreateEncryptor();

        if (UseXMLEncryption)
        {
            // Disposing the CryptoStream writes the final padded block. The later stream.Close is
            // then harmless.
            using (CryptoStream cs = new CryptoStream(stream, desencrypt, CryptoStreamMode.Write))
            {
                serializer.Serialize(cs, XMLSave);
            }
        }
        else
        {
            serializer.Serialize(stream, XMLSave);
        }

        stream.Close();

        // This flag, together with the file's existence, is what marks a slot as filled in
        // ShowSaveSlotData and as used in NewSave.
        SecurePlayerPrefs.SetInt("Save" + saveSlotIndex.ToString() + "IsUsed", 1);

        if (LoadFromMenu)
        {
            LoadFromMenu = false;
            ContinueGame = false;
            if (NewGame)
            {
                NewGame = false;
                ResetPlayerPrefs();
            }
        }
        MaySave = true;
        Debug.Log("Save Data Objects: " + XMLSave.SaveData.Count);
    }

    /// <summary>
    /// Load the saved data for selected save slot
    /// </summary>
    public void LoadData()
    {
        // When UseXML is off, nothing is read and XMLSave keeps its current contents.
        if(UseXML)
        {
            if(startMenu!=null)
            {
                startMenu.saveSlotIndex = saveSlotIndex;
            }
            XmlSerializer serializer = new XmlSerializer(typeof(DictionarySaveDataBase));

            // FileMode.Open throws if the slot's file doesn't exist.
            FileStream stream = new FileStream(Path.Combine(Application.persistentDataPath, "SaveData" + saveSlotIndex + ".xml"), FileMode.Open);

            DESCryptoServiceProvider cryptic = new DESCryptoServiceProvider();

            cryptic.Key = ASCIIEncoding.ASCII.GetBytes(sKey);
            cryptic.IV = ASCIIEncoding.ASCII.GetBytes(sKey);

            ICryptoTransform desencrypt = cryptic.CreateDecryptor();

            if (UseXMLEncryption)
            {
                using (CryptoStream cs = new CryptoStream(stream, desencrypt, CryptoStreamMode.Read))
                {
                    XMLSave = serializer.Deserialize(cs) as DictionarySaveDataBase;
                }
            }
            else
            {
                XMLSave = serializer.Deserialize(stream) as DictionarySaveDataBase;
            }

            stream.Close();
            CheckIAPPurchases();
        }
      
    }

    public void ShowSaveSlotData()
    {
        MenuShowSaveData.Clear();
        // Exactly three slots, 0-2, are shown.
        for (int i = 0; i < 3; ++i)
        {
            int index = i;

            StartMenuSaves.SaveLoadButton[index].interactable = true; // allow select save slot

            int saveSlot = SecurePlayerPrefs.GetInt("Save" + index.ToString() + "IsUsed", 0);
            if(saveSlot == 1 && File.Exists(Path.Combine(Application.persistentDataPath, "SaveData" + index + ".xml")))
            {
                XmlSerializer serializer = new XmlSerializer(typeof(DictionarySaveDataBase));

                FileStream stream = new FileStream(Path.Combine(Application.persistentDataPath, "SaveData" + index + ".xml"), FileMode.Open);
                DESCryptoServiceProvider cryptic = new DESCryptoServiceProvider();
                cryptic.Key = ASCIIEncoding.ASCII.GetBytes(sKey);
                cryptic.IV = ASCIIEncoding.ASCII.GetBytes(sKey);

                ICryptoTransform desencrypt = cryptic.CreateDecryptor();

                MenuShowSaveData.Add(new DictionarySaveDataBase());
                // MenuShowSaveData holds only the filled slots, so this index can differ from the
                // slot number when an earlier slot is empty.
                int currentsave = MenuShowSaveData.Count - 1;

                if (UseXMLEncryption)
                {
                    using (CryptoStream cs = new CryptoStream(stream, desencrypt, CryptoStreamMode.Read))
                    {
                        MenuShowSaveData[currentsave] = serializer.Deserialize(cs) as DictionarySaveDataBase;
                    }
                }
                else
                {
                    MenuShowSaveData[currentsave] = serializer.Deserialize(stream) as DictionarySaveDataBase;
                }

                stream.Close();

                int level = 0;
                int coins = 0;
                
                // Level and gold searcher
                for (int x = 0; x < MenuShowSaveData[currentsave].SaveData.Count; x++)
                {
                    if (MenuShowSaveData[currentsave].SaveData[x].Key == "Level")
                    {
                        // A stored IntData of 4 shows as "Level: 5".
                        level = MenuShowSaveData[currentsave].SaveData[x].IntData + 1; // +1 because levels should start a 1 instead of 0
                    }
                    if (MenuShowSaveData[currentsave].SaveData[x].Key == "HardCurrency")
                    {
                        coins = MenuShowSaveData[currentsave].SaveData[x].IntData;
                    }
                    // The scan stops once both values are non-zero. If either is 0, the scan
                    // continues, and a later record with the same key overrides it.
                    if(level != 0 && coins != 0)
                    {
                        break;
                    }
                }
                StartMenuSaves.SaveLoadText[i].text = "Level: " + level.ToString() + "\n Gold: " + coins;
                
                // In continue mode a filled slot loads. Otherwise picking it starts a new game
                // over that slot.
                if(ContinueGame)
                {
                    AddButtonListener(StartMenuSaves.SaveLoadButton[index], index, true);
                }
                else
                {
                    AddButtonListener(StartMenuSaves.SaveLoadButton[index], index, false);
                }
            }
            else
            {
                StartMenuSaves.SaveLoadText[index].text = "Empty Save";
                // Empty slots can be picked only for a new game. In continue mode they are
                // disabled.
                if(NewGame && !ContinueGame)
                {
                    AddButtonListener(StartMenuSaves.SaveLoadButton[index], index, false);
                }
                else
                {
                    StartMenuSaves.SaveLoadButton[index].interactable = false;
                }
                
            }
        }
    }

    /// <summary>
    /// Check IAP purchases and set skins/other things accordingly
    /// </summary>
    public void ResetPlayerPrefs()
    {
        IAPProduct[] products = IAPManager.Instance.GetAllProducts();

        // Every IsPurchased value is read before any callback runs, so a callback can't change
        // which products get replayed.
        bool[] allKeys = new bool[products.Length];
        bool saveKeyFound = false;

        for (int i = 0; i < products.Length; i++)
        {
            allKeys[i] = products[i].IsPurchased;
        }


        for (int i = 0; i < products.Length; i++)
        {
           
            if (allKeys[i])
            {
                // Each purchased product's purchase handler runs again, to reapply what it grants
                // after a new game.
                products[i].OnProductPurchase();
                saveKeyFound = true;
            }
        }
    }

    private void CheckIAPPurchases()
    {
        
    }
   
    /// <summary>
    /// Open save windows depening on to play or new game. 
    /// will also activate/deactivate buttons if they are existing and not.
    /// </summary>
    /// <param name="IsNewGame"></param>
    public void OpenSavesWindow(bool IsNewGame)
    {
        if (IsNewGame)
        {
            NewGame = true;
        }
        // A false argument sets ContinueGame but leaves NewGame as it was.
        ContinueGame = !IsNewGame;

        // The flags are set first, because ShowSaveSlotData reads them to decide how to bind each
        // button.
        ShowSaveSlotData();

        StartMenuSaves.SaveSlotsObject.SetActive(true);
    }

    private void ConvertOldSaveData()
    {
    }

    private void AddButtonListener(Button button, int indexNum, bool loadSave)
    {
        // Clearing the old listeners stops repeated calls to ShowSaveSlotData from stacking
        // several handlers on one button.
        button.onClick.RemoveAllListeners();
        if (loadSave)
        {
            button.onClick.AddListener(() => LoadSave(indexNum));
        }
        else
        {
            button.onClick.AddListener(() => NewSave(indexNum));
        }
    }

    public void ContinueGameBool()
    {
        ContinueGame = true;
        NewGame = false;
    }

    public void NewGameBool()
    {
        NewGame = true;
        ContinueGame = false;
    }

    #endregion

}
