/*
 * Fills a fixed set of moles with the answers of a level. Initialize, SetLevelInfo and SetParent
 * must all run before BuildAnswers. Dispose releases the moles and clears those references.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class MoleDisplayLayout : MonoBehaviour, IDisposable
{
    protected RectTransform parentTransform;

    protected MiscLevelInfo levelInfo;

    protected List<Mole> allMoles;

    public void Initialize(Mole[] moles)
    {
        allMoles = new List<Mole>(moles);
        foreach (Mole mole in allMoles)
        {
            mole.OnInit();
        }
    }

    public void SetLevelInfo(MiscLevelInfo levelInfo)
    {
        this.levelInfo = levelInfo;
    }

    public void SetParent(RectTransform transform)
    {
        parentTransform = transform;
    }

    public void BuildAnswers()
    {
        List<MiscAnswerInfo> tempAnswerInfo = levelInfo.GetAllAnswerInfos();

        tempAnswerInfo.Shuffle();
        int moleCount = levelInfo.NumberOfAnswers;
        List<int> indexes = Enumerable.Range(0, moleCount).ToList();
        // Until the mole guide is done, a real answer must not sit in slot 3. It is swapped with
        // the last non-answer among the first moleCount entries. For example, [A,N,A,A,N] becomes
        // [A,N,A,N,A].
        if (!CPlayerPrefs.GetBool("done_mole_guide", false) && tempAnswerInfo[3].IsAnswer)
        {
            int selectedIndex = -1;
            for (int i = 0; i < moleCount; i++)
            {
                if (!tempAnswerInfo[i].IsAnswer)
                {
                    selectedIndex = i;
                }
            }
            MiscAnswerInfo tempInfo = tempAnswerInfo[selectedIndex];
            tempAnswerInfo[selectedIndex] = tempAnswerInfo[3];
            tempAnswerInfo[3] = tempInfo;
        }
        // indexes runs 0..moleCount-1 in order, so mole i gets info i, and both lists need at
        // least moleCount entries.
        for (int i = 0; i < moleCount; i++)
        {
            Mole mole = allMoles[i];
            mole.SetParent(parentTransform);
            mole.SetData(tempAnswerInfo[indexes[i]]);
        }
    }

    public void Layout()
    {

    }

    public void Recycle()
    {
       
    }

    public virtual void Dispose()
    {
        Recycle();

        foreach (Mole mole in allMoles)
        {
            mole.OnDispose();
        }
        // After the references are cleared, Initialize must run again before the layout is used.
        allMoles = null;
        levelInfo = null;
        parentTransform = null;
    }

    public List<Mole> GetMoles()
    {
        return allMoles;
    }
}
