/*
 * When Start runs, fills the attached Text with a bonus such as + 3 pts, using the singular pt for
 * any WordNum of 1 or less, 0 included.
 */
using UnityEngine;
using UnityEngine.UI;
public class SecondsGuideTextUtil : MonoBehaviour
{
    public int WordNum;
    // Start is called before the first frame update
    void Start()
    {
        var tex = GetComponent<Text>();
        if (null!= tex)
        {
            if (WordNum>1)
            {
                tex.text = "+ " + WordNum + " pts";
            }
            else
            {
                tex.text = "+ " + WordNum + " pt";
            }
        }
    }

}
