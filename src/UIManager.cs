using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Indexes every active GameObject tagged "Panel" by name in Awake and serves lookups of panels and
/// of named descendants within them; Instance is the last UIManager to run Awake and is null before
/// then.
/// </summary>
public class UIManager : MonoBehaviour
{
    private Dictionary<string, Transform> panelDic;

    private static UIManager instance;

    public static UIManager Instance
    {
        get { return instance; }
    }

    void Awake()
    {
        instance = this;

        panelDic = new Dictionary<string, Transform>();

        GameObject[] arrPanel = GameObject.FindGameObjectsWithTag("Panel");

        for (int i = 0; i < arrPanel.Length; i++)
        {
            // Dictionary.Add throws if two panels share a name.
            panelDic.Add(arrPanel[i].name, arrPanel[i].transform);
        }
    }

    public Transform GetUIByName(string panelName, string childName)
    {
        // An unknown panel name throws here, unlike GetPanel, which returns null.
        return GetUIByName(panelDic[panelName], childName);
    }

    public Transform GetUIByName(Transform parentTf, string childName)
    {
        Transform temp = parentTf.Find(childName);
        if (temp != null)
        {
            return temp;
        }

        // When no direct child matches, each subtree is searched depth-first in child order; the
        // result is null when nothing matches.
        int childCount = parentTf.childCount;
        for (int i = 0; i < childCount; i++)
        {
            temp = GetUIByName(parentTf.GetChild(i), childName);
            if (temp != null)
            {
                break;
            }
        }

        return temp;
    }

    public Transform GetPanel(string panelName)
    {
        if (panelDic.ContainsKey(panelName))
        {
            return panelDic[panelName];
        }

        return null;
    }
}
