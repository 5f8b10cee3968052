/*
 * Loads word lists from text resources into a static table grouped by list number and checks words
 * against it, using a letter bitmask as a quick filter before comparing strings.
 */
using SimpleJSON;
using System;
using System.Collections.Generic;
using System.IO;
using UnityEngine;

public class VocabularyManager
{
	public static void InitData ()
	{
		// Resources Word/L_2 to Word/L_15 fill the lists for keys 2 to 15; missing or empty assets
		// are skipped.
		for (int i = 2; i <= 15; i++) {
			string t = string.Format ("Word/L_{0}", i);
			TextAsset dic = Resources.Load<TextAsset> (t);
			if (dic && !string.IsNullOrEmpty ( dic.text )) {
				List<WordWrapper> list;
				if (!dict.TryGetValue (i, out list)) {
					list = new List<WordWrapper> ();
					dict [i] = list;
				}

				StringReader reader = new StringReader (dic.text);
				while (true) {
					string line = reader.ReadLine ();

					// Reading stops at the first empty line, so words after a blank line are not
					// loaded.
					if (string.IsNullOrEmpty (line))
						break;

					list.Add (new WordWrapper {
						Word = line,
						Mask = GetMask (line)
					});
				}
			}
		}
	}

	/// <summary>
	/// Sets one bit per distinct letter, A at bit 0; for example "CAB" gives bits 0, 1 and 2, which
	/// is 7.
	/// </summary>
	public static int GetMask (string input)
	{
		if (string.IsNullOrEmpty (input))
			return 0;
		int mask = 0;
		char indexChar;
		string inputStr = input.ToUpper ();
		for (int i = 0; i < inputStr.Length; i++) {
			indexChar = inputStr [i];
			mask = mask | (1 << (indexChar - 65));
		}
		return mask;
	}

	/// <summary>
	/// Looks in the list keyed by the word's length, so it finds a word only if it sits in that
	/// length's list.
	/// </summary>
	public static bool Exists (string word)
	{
		if (string.IsNullOrEmpty (word)) {
			return false;
		}
		int length = word.Length;
		if (!dict.ContainsKey (length)) {
			return false;
		}

		int mask = GetMask (word);
		// Equal masks do not mean equal words ("ABBA" and "BABA" share mask 3), so the string
		// comparison decides.
		return dict [length].Exists (x => {
			return x.Mask == mask && x.Word.Equals (word, StringComparison.CurrentCultureIgnoreCase);
		});
	}


	private static Dictionary<int, List<WordWrapper>> dict = new Dictionary<int, List<WordWrapper>> ();

}

public class WordWrapper
{
	public string Word;
	public int Mask;
}
