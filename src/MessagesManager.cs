/*
 * A scene's manager registers itself as the shared current one on Awake, and the static calls
 * build dialogs, reward cards and the message panel under it. Dialog buttons destroy their dialog
 * and report which one was pressed. ShowMessage and HideMessage share the manager's coroutines, so
 * a later call cancels an earlier delayed hide.
 */
using System;
using System.Collections;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// A scene's dialogs, messages and reward cards. The static calls use the current scene's
/// manager and only log when there is none.
/// </summary>
public class MessagesManager : MonoBehaviour
{
    /// <summary>
    /// Its children: "Title" and "Text", the buttons "Ok" and "Cancel", each with a Text.
    /// </summary>
    public GameObject DialogPrefab;
    public GameObject MessagePanel;
    public GameObject RewardPrefab;

    /// <summary>
    /// The most recently awoken manager; every static call goes through it.
    /// </summary>
    private static MessagesManager _current;

    private void Awake()
    {
        _current = this;
    }

    private void OnDestroy()
    {
        // Cleared only if this manager is still the current one, so a manager that awoke before
        // this one is destroyed stays registered.
        if (_current == this) _current = null;
    }

    /// <summary>
    /// Returns false and only logs the text when no manager exists.
    /// </summary>
    private static bool Present(string what)
    {
        if (_current != null) return true;
        Debug.Log("[Messages] " + what);
        return false;
    }

    public static void ShowDialog(string title, string text)
    {
        // No cancel label and no callback, so only the Ok button shows.
        ShowDialog(title, text, XLocalization.Get("ok"), null, null);
    }

    public static void ShowDialog(string title, string text, string ok, string cancel, Action<bool> onClosed)
    {
        if (!Present(title + ": " + text)) return;
        // Parented under the manager with worldPositionStays false, so the prefab keeps its local
        // layout.
        var dialog = Instantiate(_current.DialogPrefab, _current.transform, false);
        dialog.transform.Find("Title").GetComponent<Text>().text = title;
        dialog.transform.Find("Text").GetComponent<Text>().text = text;
        SetButton(dialog.transform.Find("Ok"), ok, true, dialog, onClosed);
        SetButton(dialog.transform.Find("Cancel"), cancel, false, dialog, onClosed);
    }

    private static void SetButton(Transform button, string label, bool answer, GameObject dialog, Action<bool> onClosed)
    {
        // A null label hides the button; Ok passes true and Cancel false to the callback.
        button.gameObject.SetActive(label != null);
        button.GetComponentInChildren<Text>().text = label;
        button.GetComponent<Button>().onClick.AddListener(() =>
        {
            // The dialog is destroyed before the callback runs, so the callback can open a new
            // dialog.
            Destroy(dialog);
            if (onClosed != null) onClosed(answer);
        });
    }

    public static void ShowReward(Sprite sprite, string text, bool ad = false)
    {
        if (!Present("reward " + text)) return;
        var panel = Instantiate(_current.RewardPrefab, _current.transform, false).GetComponent<InAppsCompletePanel>();
        panel.ShowInAppCard(sprite, text, ad);
    }

    public static void ShowMessage(string text)
    {
        if (!Present(text)) return;
        // Stops a pending HideAfter, so an earlier delayed hide cannot close this new message.
        _current.StopAllCoroutines();
        _current.MessagePanel.SetActive(true);
        _current.MessagePanel.GetComponentInChildren<Text>().text = text;
    }

    public static void HideMessage(float delaySeconds)
    {
        if (_current == null) return;
        _current.StopAllCoroutines();
        // A delay of zero or less hides at once.
        if (delaySeconds <= 0) _current.MessagePanel.SetActive(false);
        else _current.StartCoroutine(_current.HideAfter(delaySeconds));
    }

    private IEnumerator HideAfter(float delaySeconds)
    {
        // Real time, so the hide still comes while Time.timeScale is 0.
        yield return new WaitForSecondsRealtime(delaySeconds);
        MessagePanel.SetActive(false);
    }
}
