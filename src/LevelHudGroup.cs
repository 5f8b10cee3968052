/*
 * Shows a level's name from a LevelInfo of any answer type.
 */
using UnityEngine;
using UnityEngine.UI;

public class LevelHudGroup : MonoBehaviour {
    public Text nameLabel;

    public void SetInfo<E>(LevelInfo<E> info) where E : AnswerInfo {
        nameLabel.text = info.name;
    }
}
