/*
 * Prepares the nails for each round of the nail game. Initialize takes the serialized nails, and
 * BuildAnswers shuffles the level's answers and assigns one to each of the first NumberOfAnswers
 * nails. Dispose releases every nail and drops the stored references.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

public class NailItDisplayLayout : MonoBehaviour, IDisposable
{
    RectTransform parentTransform;

    protected MiscLevelInfo levelInfo;
    protected List<Nail> allNails;

    public void Initialize(Nail[] nails)
    {
        allNails = new List<Nail>(nails);
        foreach (var nail in allNails)
        {
            nail.OnInit();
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
        List<MiscAnswerInfo> answerInfos = levelInfo.GetAllAnswerInfos();
        answerInfos.Shuffle();

        int count = levelInfo.NumberOfAnswers;
        List<int> numbers = Enumerable.Range(0, count).ToList();
        // Until the nail guide is done, the correct answer is swapped onto the second nail.
        if (!CPlayerPrefs.GetBool("done_nail_guide", false) && !answerInfos[1].IsAnswer)
        {
            int rightIndex = -1;
            // If several answers are marked, the last one found is the one swapped.
            for (int i = 0; i < count; i++) {
                if (answerInfos[i].IsAnswer) {
                    rightIndex = i;
                }
            }
            MiscAnswerInfo temp = answerInfos[rightIndex];
            answerInfos[rightIndex] = answerInfos[1];
            answerInfos[1] = temp;
        }

        // Only the first count nails get data, so the layout needs at least NumberOfAnswers nails.
        for (int i = 0; i < count; i++)
        {
            var nail = allNails[i];
            nail.SetParent(parentTransform);
            nail.SetData(answerInfos[numbers[i]]);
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
        if (null != allNails)
        {
            foreach (var nail in allNails)
            {
                nail.OnDispose();
            }
            allNails = null;
        }
        levelInfo = null;
        parentTransform = null;
    }

    public List<Nail> GetNails()
    {
        return allNails;
    }
}
