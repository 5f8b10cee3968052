/*
 * Makes each logo word bob up 15 units and back, then rest three seconds, looping forever. Words
 * start one after another, 0.26 s apart, with a 0.8 s wait before the fifth word.
 */
using DG.Tweening;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class LogoAnim : MonoBehaviour
{
    [SerializeField]
    private GameObject[] word;

    void Start()
    {
        StartCoroutine(PlayWordAnim());
    }

    private IEnumerator PlayWordAnim()
    {
        for (int i = 0; i < word.Length; i++)
        {
            float waitTime = i == 4 ? 0.8f : 0.26f;
            yield return new WaitForSeconds(waitTime);
            var origYPos = word[i].transform.localPosition.y;

            var seq = DOTween.Sequence();
            seq.Append(word[i].transform.DOLocalMoveY(origYPos + 15, 0.4f));
            seq.Append(word[i].transform.DOLocalMoveY(origYPos, 0.4f));
            seq.AppendInterval(3);
            seq.SetLoops(-1);
            seq.Play();
        }
    }
}
