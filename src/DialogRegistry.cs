/*
 * Maps dialog types to Dialog instances from two Inspector sources: direct references, copied into
 * dialogDicts in Awake and changed later by Register and Deregister, and Resources paths kept in
 * dialogPathDicts. TryGetDialog checks direct entries first and only then loads by path. A path
 * load is not stored, so each lookup loads it again. Instance is set in Awake, so the most
 * recently awoken registry wins.
 */
using UnityEngine;
using System.Collections.Generic;

[System.Serializable]
public class DialogRegistryPair
{
    public Dialog.DialogType dialogType;
    public Dialog dialog;
}

[System.Serializable]
public class DialogRegistryPathPair
{
    public Dialog.DialogType dialogType;
    public string path;
}

public class DialogRegistry : MonoBehaviour
{
    [SerializeField]
    private DialogRegistryPair[] baseDialogs;

    private Dictionary<Dialog.DialogType, Dialog> dialogDicts;

    [SerializeField]
    private DialogRegistryPathPair[] basePathDialogs;

    private Dictionary<Dialog.DialogType, string> dialogPathDicts;

    public static DialogRegistry Instance
    {
        get;
        private set;
    }

    void Awake()
    {
        Instance = this;

        dialogDicts = new Dictionary<Dialog.DialogType, Dialog>();
        if (baseDialogs != null)
        {
            for (int i = 0; i < baseDialogs.Length; i++)
            {
                Register(baseDialogs[i].dialogType, baseDialogs[i].dialog);
            }
        }

        dialogPathDicts = new Dictionary<Dialog.DialogType, string>();
        if (basePathDialogs != null)
        {
            foreach (var pair in basePathDialogs)
            {
                // Duplicate types overwrite silently, leaving the last pair in the array.
                dialogPathDicts[pair.dialogType] = pair.path;
            }
        }
    }

    public void Register(Dialog.DialogType type, Dialog dialog)
    {
        // Warns but still replaces, so a later registration overrides one from the Inspector.
        if (dialogDicts.ContainsKey(type))
        {
            Debug.LogWarning(string.Format("DialogRegistry=> {0} has already registered!", type));
        }

        dialogDicts[type] = dialog;
    }

    public void Deregister(Dialog.DialogType type)
    {
        if (dialogDicts.ContainsKey(type))
        {
            dialogDicts.Remove(type);
        }
    }

    public bool TryGetDialog(Dialog.DialogType type, out Dialog dialog)
    {
        if (dialogDicts.ContainsKey(type))
        {
            dialog = dialogDicts[type];
            return true;
        }
        else if (dialogPathDicts.ContainsKey(type))
        {
            bool succeed = false;

            try
            {
                string path = dialogPathDicts[type];
                dialog = Resources.Load<Dialog>(path);
                // A missing resource yields null rather than an exception, so success is judged by
                // the result; any exception is also treated as not found.
                succeed = dialog != null;
            }
            catch
            {
                dialog = null;
            }

            return succeed;
        }

        dialog = null;
        return false;
    }
}
