/*
 * JSON shape of one level: correct answers and wrong words.
 */
using System;

[Serializable]
public class MiscLevelItem {
    public string[] answers;
    public string[] wrong;
}
