/*
 * Loads the "dicts" JSON resource asynchronously in Start and looks up word definitions by their
 * lower-cased key once IsReady is true.
 */
using System;
using System.Collections;
using UnityEngine;
using SimpleJSON;

public class DictionaryManager : MonoSingleton<DictionaryManager>
{
    JSONObject dictObject;

    public bool IsReady { get; private set; }

    void Start()
    {
        var req = Resources.LoadAsync<TextAsset>("dicts");
        StartCoroutine(ParseDict(req));

        VocabularyManager.InitData();
    }

    IEnumerator ParseDict(ResourceRequest request)
    {
        // Polls once per frame until the async load finishes, then parses the whole file at once.
        while (!request.isDone)
        {
            yield return null;
        }
        var asset = request.asset as TextAsset;
        dictObject = JSON.Parse(asset.text).AsObject;
        IsReady = true;
    }

    public WordDefinition GetWordDefinition(string word)
    {
        // Returns null before loading finishes, and also when an entry is missing or not a string.
        // The result keeps the caller's original casing of the word.
        if(!IsReady)
        {
            return null;
        }
        var node = dictObject[word.ToLower()];
        if(node.IsString)
        {
            string definition = (string)node;
            return new WordDefinition
            {
                Word = word,
                Definition = definition,
            };
        }
        return null;
    }
}
