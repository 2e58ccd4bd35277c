/*
 * Keeps the player's progress in a lazily created singleton, saved to and loaded from a binary
 * file in the persistent data path with BinaryFormatter. GetGameData loads or creates the
 * instance, repairs it after loading and folds in values kept in PlayerPrefs, while Save writes
 * the whole object back. Gold and progress changes go through properties that raise the static
 * events. The starter-pack purchase method schedules daily gold rewards that
 * TryExecuteRewardsOnCurrentDate later pays out. The static events and the singleton field are not
 * part of the saved data, because the formatter stores only instance fields.
 */
using System;
using UnityEngine;
using System.Collections.Generic;
using System.IO;
using System.Runtime.Serialization;
using System.Runtime.Serialization.Formatters.Binary;

[System.Serializable]
public class GameData
{
    /// <summary>
    /// Saved along with the rest of the data and read-only once built; the id defaults to empty and
    /// names the purchase that scheduled the reward.
    /// </summary>
    [System.Serializable]
    public struct GoldRewardByDate {
        public GoldRewardByDate(int gold, DateTime date, string id = "") {
            _gold = gold;
            _date = date;
            _id = id;
        }

        private int _gold;
        private DateTime _date;
        private string _id;


        public int Gold {
            get { return _gold; }
        }

        public DateTime Date {
            get { return _date; }
        }

        public string ID {
            get { return _id; }
        }
    }
    
    
    DZ_RPG_Engine.HumanCharacter _mainCharacter;
    List<DZ_RPG_Engine.RPGGameObject> _purchasedItems = new List<DZ_RPG_Engine.RPGGameObject>();
    int _tutorialProgress;
    /// <summary>
    /// Starts at -1, and GetGameData replaces it only with a larger positive value taken from
    /// PlayerPrefs.
    /// </summary>
    int _afterStoryProgress=-1;
    int _currentProgress;
    int _currentGold;
    List<string> _complitedNonConcumeblePurchases = new List<string>();
    List<GoldRewardByDate> _rewardsByDates = new List<GoldRewardByDate>();
    
    /// <summary>
    /// Raised by the CurrentGold setter only on a real change, with the new total as argument.
    /// </summary>
    public static Action<int> OnGoldChanged;
    
	public static Action<int> OnRaitingChanged =null;
    public static Action OnSaved;
	

    /// <summary>
    /// Protected, so instances come only from GetGameData or Clear. A new game gets a
    /// player-controlled character holding close-combat weapon 3 in its right hand, and that weapon
    /// is also recorded as purchased.
    /// </summary>
    protected GameData()
    {
        _mainCharacter = new DZ_RPG_Engine.HumanCharacter(Vector3.zero, new Quaternion(), 3, 10, 80);
        _mainCharacter.ControlledByPlayer = true;
        var weaponSwordLight1 = DZ_RPG_Engine.RPGObjectsAsset.Instance.GetWeapon(3, DZ_RPG_Engine.WeaponType.CloseCombat);
        AddPurchasedItem(weaponSwordLight1);
        _mainCharacter.ClosedOnHuman.TryCarryObject(DZ_RPG_Engine.CarringType.RightWeapon, weaponSwordLight1);

    }
    
    public DZ_RPG_Engine.HumanCharacter MainCharacter
    {
        get { return _mainCharacter; }
    }

    public void AddPurchasedItem(DZ_RPG_Engine.RPGGameObject rpgGameObject)
    {
        _purchasedItems.Add(rpgGameObject);
    }

    public DZ_RPG_Engine.RPGGameObject[] GetPurchasedItems() { return _purchasedItems.ToArray(); }
    public void ClearPuchasedItems() { _purchasedItems.Clear(); }

    public int TutorialProgress
    {
        get { return _tutorialProgress; }
        set { _tutorialProgress = value; }
    }

    public int AfterStoryProgress
    {
        get { return _afterStoryProgress; }
        set { _afterStoryProgress = value; }
    }

    public int CurrentProgress
    {
        get { return _currentProgress; }
        set
        {
            // The value is clamped before the comparison, so setting 75 stores 60 and raises
            // OnRaitingChanged only if 60 was not already stored.
            value = Mathf.Clamp(value,0,60);
            if (_currentProgress != value && OnRaitingChanged!=null)
            {
                OnRaitingChanged(value);
            }
            _currentProgress = value;
        }
    }

    public int CurrentGold
    {
        get { return _currentGold; }
        // The trailing assignment stores the value in every case, so with no listener attached the
        // gold still changes, just without an event.
        set { if (_currentGold != value && OnGoldChanged != null) { _currentGold = value; OnGoldChanged(value); } _currentGold = value; }
    }

    public int BestSurvivalTime
    { get; set; }

    public int BestSurvivalKills
    { get; set; }

    public int BestSurvivalWaves
    { get; set; }

    public List<string> ComplitedNonConcumeblePurchases {
        get { return _complitedNonConcumeblePurchases; }
        set { _complitedNonConcumeblePurchases = value; }
    }

    public List<GoldRewardByDate> RewardsByDates {
        get { return _rewardsByDates; }
        set { _rewardsByDates = value; }
    }

    /// <summary>
    /// Pays every reward whose date has passed, adding its gold through CurrentGold so
    /// OnGoldChanged fires, and returns the paid entries; the notification is then rescheduled for
    /// what remains.
    /// </summary>
    public GoldRewardByDate[] TryExecuteRewardsOnCurrentDate() {
        var rewards = new List<GoldRewardByDate>();

        for (int i = 0; i < _rewardsByDates.Count; i++)
        {
            if (DateTime.Now > _rewardsByDates[i].Date) {
                CurrentGold += _rewardsByDates[i].Gold;
                rewards.Add(_rewardsByDates[i]);
                // RemoveAt shifts later entries down, so i steps back to examine the entry that
                // moved into this slot; without it, the second of two due rewards in a row would
                // be skipped.
                _rewardsByDates.RemoveAt(i);
                i--;
            }
        }

        InAppNotificationCheck();

        return rewards.ToArray();
    }

    /// <summary>
    /// Applies a non-consumable purchase once, since a known id returns at once. Each of the two
    /// starter-pack ids raises the three max stats, adds the same five items and a gold bonus, and
    /// schedules fifteen daily rewards; any other id is only recorded. Stats, items and gold go to
    /// the GetGameData singleton, the rewards to this object's list.
    /// </summary>
    public void AddComplitedNonConsameblePurchase(string id)
    {
        if (_complitedNonConcumeblePurchases.Contains(id))
        {
            return;
        }

        // Today at midnight; the loop adds a day before each entry, so the first reward falls due
        // at the start of tomorrow and the last fifteen days out.
        DateTime date = new DateTime(DateTime.Now.Year, DateTime.Now.Month, DateTime.Now.Day);

        switch (id)
        {
            case "com.lornemex.gwf.start.pack.low":

                GetGameData().MainCharacter.MaxSterngth += 5;
                GetGameData().MainCharacter.MaxHealth += 5;
                GetGameData().MainCharacter.MaxEndurence += 5;

                GetGameData().AddPurchasedItem(DZ_RPG_Engine.RPGObjectsAsset.Instance.GetWeapon(4, DZ_RPG_Engine.WeaponType.CloseCombat));
                GetGameData().AddPurchasedItem(DZ_RPG_Engine.RPGObjectsAsset.Instance.GetWeapon(7, DZ_RPG_Engine.WeaponType.CloseCombat));
                GetGameData().AddPurchasedItem(DZ_RPG_Engine.RPGObjectsAsset.Instance.GetWeapon(1, DZ_RPG_Engine.WeaponType.TwoHanded));
                GetGameData().AddPurchasedItem(DZ_RPG_Engine.RPGObjectsAsset.Instance.GetWeapon(0, DZ_RPG_Engine.WeaponType.Shield));

                GetGameData().AddPurchasedItem(DZ_RPG_Engine.RPGObjectsAsset.Instance.GetCloth(0));   

                GetGameData().CurrentGold += 3500;

                for (int i = 0; i < 15; i++)
                {
                    date = date.AddDays(1);
                    _rewardsByDates.Add(new GoldRewardByDate(500, date, id));
                }

                break;
            case "com.lornemex.gwf.start.pack.medium":

                GetGameData().MainCharacter.MaxSterngth += 10;
                GetGameData().MainCharacter.MaxHealth += 10;
                GetGameData().MainCharacter.MaxEndurence += 10;

                GetGameData().AddPurchasedItem(DZ_RPG_Engine.RPGObjectsAsset.Instance.GetWeapon(4, DZ_RPG_Engine.WeaponType.CloseCombat)); 
                GetGameData().AddPurchasedItem(DZ_RPG_Engine.RPGObjectsAsset.Instance.GetWeapon(7, DZ_RPG_Engine.WeaponType.CloseCombat)); 
                GetGameData().AddPurchasedItem(DZ_RPG_Engine.RPGObjectsAsset.Instance.GetWeapon(1, DZ_RPG_Engine.WeaponType.TwoHanded)); 
                GetGameData().AddPurchasedItem(DZ_RPG_Engine.RPGObjectsAsset.Instance.GetWeapon(0, DZ_RPG_Engine.WeaponType.Shield));

                GetGameData().AddPurchasedItem(DZ_RPG_Engine.RPGObjectsAsset.Instance.GetCloth(0));

                GetGameData().CurrentGold += 11000;

                for (int i = 0; i < 15; i++)
                {
                    date = date.AddDays(1);
                    _rewardsByDates.Add(new GoldRewardByDate(800, date, id));
                }

                break;
        }

        InAppNotificationCheck();
        
        _complitedNonConcumeblePurchases.Add(id);
    }

    void InAppNotificationCheck()
    {
        if (_rewardsByDates.Count > 0)
        {
            var timespan = _rewardsByDates[0].Date - DateTime.Now;
            // The current hour in seconds is added to the time left. Example: reward due at
            // midnight and it is 14:00, so 10 h gives 36000 s, plus 14 × 3600 = 50400, for 86400
            // s.
            var seconds = (int)timespan.TotalSeconds + DateTime.Now.Hour*3600;
            NotifyController.SetNotificationStatic(NotificationType.starterPackInApp, seconds);
        }
    }

	const string _saveFileName = "gladiatorSaveFile_ver03.bin";
    /// <summary>
    /// FileMode.Create truncates the file, so each save replaces the last one whole. A
    /// serialization or IO error swaps the singleton for a fresh GameData, shows an error dialog
    /// and saves that fresh data instead; other exceptions are rethrown.
    /// </summary>
    public void Save()
    {	
		

		IFormatter formatter = new BinaryFormatter();
		using (Stream stream = new FileStream(Path.Combine(Application.persistentDataPath, _saveFileName), FileMode.Create, FileAccess.Write, FileShare.None)) {
			try {
				formatter.Serialize (stream, this);
			} catch (Exception e) 
			{
			if (e is System.Runtime.Serialization.SerializationException || e is System.IO.EndOfStreamException || e is System.IO.IOException)
			{
				_instance = new GameData();
				MessagesManager.ShowDialog(string.Empty, XLocalization.Get("errorSavingMessage") );
				// Closed first because it holds the file with FileShare.None, and the nested Save
				// must open the same file.
				stream.Dispose();
				_instance.Save();
			}
			else
			{
			throw;
			}
			}
		} 

        if (OnSaved != null) OnSaved();
    }
    static GameData _instance = null;
    /// <summary>
    /// With no save file, or an empty one, which is deleted, a fresh instance is returned right
    /// away without the repairs below. Otherwise the file is deserialized, and a read failure of
    /// the listed kinds falls back to a fresh, saved instance as in Save.
    /// </summary>
    public static GameData GetGameData()
    {
        if (_instance == null)
        {
            if (!File.Exists(Path.Combine(Application.persistentDataPath, _saveFileName)))
            {
                _instance = new GameData();
            }
            else
            if (File.ReadAllBytes(Path.Combine(Application.persistentDataPath, _saveFileName)).Length==0)
            {
                File.Delete(Path.Combine(Application.persistentDataPath, _saveFileName));
                _instance = new GameData();
            }
        }
	   
	

		if (_instance != null) {
			return _instance;
		}



		IFormatter formatter = new BinaryFormatter();
		using (Stream stream = new FileStream(Path.Combine(Application.persistentDataPath, _saveFileName), FileMode.Open, FileAccess.Read, FileShare.Read)) {
			// desirialize from file
				
			try {   
					_instance = formatter.Deserialize (stream) as GameData;
			}
			catch (Exception e) 
				{
				if (e is System.Runtime.Serialization.SerializationException || e is System.IO.EndOfStreamException || e is System.IO.IOException)
				{
				_instance = new GameData();
				MessagesManager.ShowDialog(string.Empty, XLocalization.Get("errorSavingMessage") );
				stream.Dispose();
				_instance.Save();
				}
				else
				{
				throw;
				}
				}

		} 

        foreach (var car in _instance._mainCharacter.ClosedOnHuman.AllCarringObjects)
        {
            car.CarredRPGGameObject.CarredBy = _instance._mainCharacter;
        }

        // Field initializers do not run during deserialization, so a list missing from the stream
        // comes back null.
        if (_instance._complitedNonConcumeblePurchases == null) {
            _instance._complitedNonConcumeblePurchases = new List<string>();
        }

        if (_instance._rewardsByDates == null) {
            _instance._rewardsByDates = new List<GoldRewardByDate>();
        }
	    
		

        // One-time move from PlayerPrefs: both keys must exist, and they are deleted once read.
        if (PlayerPrefs.HasKey("afterStoryCurrentBattle") && PlayerPrefs.HasKey("afterStoryCurrentBattlesCount"))
        {
            var afterStoryCurrentBattle = PlayerPrefs.GetInt("afterStoryCurrentBattle");
            var afterStoryCurrentBattlesCount = PlayerPrefs.GetInt("afterStoryCurrentBattlesCount");
            PlayerPrefs.DeleteKey("afterStoryCurrentBattle");
            PlayerPrefs.DeleteKey("afterStoryCurrentBattlesCount");

            int progress = afterStoryCurrentBattle;

            // Example: battle 2 and count 30 give 2 + 25 + 20 = 47, and the loop then stops
            // because 20 is not above 20.
            while (afterStoryCurrentBattlesCount > 20)
            {
                afterStoryCurrentBattlesCount -= 5;
                progress += afterStoryCurrentBattlesCount;
            }

            // Only a larger positive result is kept, so this never lowers stored progress.
            if (progress > 0 && progress > _instance._afterStoryProgress)
            {
                _instance._afterStoryProgress = progress;
            }
        }

        if (PlayerPrefs.HasKey("IsTutorialStarted"))
        {
            var tutorialProgress = PlayerPrefs.GetInt("IsTutorialStarted");
            PlayerPrefs.DeleteKey("IsTutorialStarted");

            if (tutorialProgress > 0)
            { 
                _instance._tutorialProgress = tutorialProgress;
            }
        }
        return _instance;
    }

    public static void Clear() {
		

		_instance = new GameData();
		_instance.Save();
	}

    /// <summary>
    /// The next GetGameData reads the file again, and unsaved changes are lost.
    /// </summary>
    public static void Unload()
    {
        _instance = null;
    }
}
