/*
 * Starts cloud sync by logging in, loading cloud data and then hooking cloud saves to
 * GameData.OnSaved; FinishedLoading is raised when this sequence ends or fails.
 */
using UnityEngine;

public class CloudSaverInitializer : MonoBehaviour
{
    public bool FinishedLoading { get; private set; }

    public void StartSaverInitializer(CloudSaveType cloudSaveType = CloudSaveType.DontCloudSave)
    {
        if (cloudSaveType == CloudSaveType.DontCloudSave)
        {
            FinishedLoading = true;
            return;
        }

        var adapter = new GameDataCloudSaverAdapter();
        CloudSaver.Initialize(adapter, cloudSaveType, () =>
        {
            CloudSaver.LoadData(() =>
            {
                // Subscribed only after the load finishes, so OnSaved cannot push a cloud save
                // before the loaded data reaches the adapter.
                GameData.OnSaved += CloudSaver.SaveData;
                FinishedLoading = true;
            });
        }, error => { FinishedLoading = true; });
    }
}
