/*
 * Keeps a UI list of avatar files whose entries are AvatarSelect children of this object, saved as
 * one path per line in avatarList.ini under the persistent data path. Start reloads the saved
 * paths, skipping empty or missing files, and rewrites the file so dropped entries disappear.
 * OpenAvatar adds a file picked in a dialog and stores its folder in VSFConfig. On the first
 * Update it either loads a default preview when no entries exist or selects avatarToLoad; enabling
 * and disabling the object toggles the shared AvatarPreview.
 */
using ShellFileDialogs;
using System.IO;
using UnityEngine;
using UnityEngine.UI;

public class AvatarList : MonoBehaviour
{
    string avatarListFile;
    public GameObject avatarSelectPrefab;
    public string avatarToLoad;
    Filter[] filters;
    /// <summary>
    /// Set by the first Update; OnEnable re-activates the buttons only after that has run.
    /// </summary>
    bool firstUpdate = false;
    public GameObject[] buttons;
    public Button selectButton;

    void Start()
    {
        AvatarSelect.selectButton = selectButton;
        avatarListFile = Application.persistentDataPath + "/avatarList.ini";
        filters = AvatarLoader.GetFileFilter();

        if (File.Exists(avatarListFile))
        {
            string[] avatarList = File.ReadAllLines(avatarListFile);
            for (int i = 0; i < avatarList.Length; i++)
            {
                if (!string.IsNullOrEmpty(avatarList[i]) && File.Exists(avatarList[i]))
                {
                    AddAvatarToList(avatarList[i]);
                }
            }
            SaveList();
        }
    }

    private void OnEnable()
    {
        if (firstUpdate)
        {
            for (int i = 0; i < buttons.Length; i++)
            {
                buttons[i].SetActive(true);
            }
        }
        if (AvatarPreview.instance != null)
        {
            AvatarPreview.instance.gameObject.SetActive(true);
        }
    }

    private void OnDisable()
    {
        AvatarPreview.instance.gameObject.SetActive(false);
    }

    private void Update()
    {
        if (!firstUpdate)
        {
            // With a single child, the add button the new entries are placed above, no avatar
            // entries exist, so the default preview is loaded.
            if (this.transform.childCount == 1)
            {
                AvatarPreview.instance.LoadCecil();
            }
            if (!string.IsNullOrEmpty(this.avatarToLoad))
            {
                SelectAvatar(avatarToLoad);
            }
            firstUpdate = true;
        }
    }

    public void OpenAvatar()
    {
        string folder = System.Environment.GetFolderPath(System.Environment.SpecialFolder.MyDocuments);
        // The dialog opens in the last used avatar folder if it still exists, otherwise in My
        // Documents.
        string path = VSFConfig.GetConfig("AvatarDirectory", folder);
        if (Directory.Exists(path))
        {
            folder = path;
        }
        string filename = FileOpenDialog.ShowSingleSelectDialog(System.IntPtr.Zero,
            "Load VRM avatar", folder, null, filters, 0);
        if (filename != null && filename != "")
        {
            AddAvatarToList(filename);
            SaveList();
            VSFConfig.SetConfig("AvatarDirectory", Path.GetDirectoryName(filename));
        }
    }
    public void AddAvatarToList(string filename)
    {
        // Duplicates are ignored by exact path comparison.
        if (CheckExistingAvatar(filename))
        {
            return;
        }
        GameObject avatarItem = Instantiate(this.avatarSelectPrefab, this.transform);
        // Reposition the new item to be above the "add item" button
        avatarItem.transform.SetSiblingIndex(avatarItem.transform.GetSiblingIndex() - 1);
        AvatarSelect avatarSelect = avatarItem.GetComponent<AvatarSelect>();
        avatarSelect.filename = filename;
    }

    private bool CheckExistingAvatar(string filename)
    {
        // Searches from the parent, so AvatarSelect components anywhere under it count, not only
        // entries in this list.
        AvatarSelect[] avatars = this.transform.parent.GetComponentsInChildren<AvatarSelect>();
        foreach (AvatarSelect avatar in avatars)
        {
            if (avatar.filename == filename)
            {
                return true;
            }
        }
        return false;
    }

    /// <summary>
    /// Needs a selected avatar: removes its entry, clears the selection and preview, saves the
    /// shorter list and disables the select button.
    /// </summary>
    public void RemoveAvatar()
    {
        DestroyImmediate(AvatarSelect.selectedAvatar.gameObject);
        AvatarSelect.selectedAvatar = null;
        AvatarSelect.selectButton = selectButton;
        AvatarPreview.instance.RemoveAvatarPreview();
        SaveList();
        selectButton.interactable = false;
    }

    /// <summary>
    /// Selects the first entry whose path matches; the select button is made interactable only when
    /// none matches.
    /// </summary>
    public void SelectAvatar(string filename, bool scrollDown = false)
    {
        AvatarSelect[] avatars = this.GetComponentsInChildren<AvatarSelect>();
        for (int i = 0; i < avatars.Length; i++)
        {
            if (avatars[i].filename == filename)
            {
                avatars[i].Select(scrollDown);
                return;
            }
        }
        selectButton.interactable = true;
    }

    public void SaveList()
    {
        // Saved order follows child order, so the list reloads in the order shown on screen.
        AvatarSelect[] avatars = this.GetComponentsInChildren<AvatarSelect>();
        string[] avatarList = new string[avatars.Length];
        for (int i = 0; i < avatarList.Length; i++)
        {
            avatarList[i] = avatars[i].filename;
        }
        // WriteAllLines replaces the whole file; an empty list leaves it empty.
        File.WriteAllLines(avatarListFile, avatarList);
    }
}
