using System;
using System.Collections;

/// <summary>
/// Level source of a mini-game mode: ParseLevels runs over frames, then GetNextLevel hands out
/// levels and starts a new session once all have been used.
/// </summary>
public interface IMiscLevelData : IDisposable
{
    IEnumerator ParseLevels();

    MiscLevelInfo GetNextLevel();

    void NewSession();
}
