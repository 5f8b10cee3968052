/*
 * Keeps named SpringConfig entries in a dictionary, with a shared instance seeded with the default
 * config under DEFAULT_SPRING_CONFIG. Adding and removing report success as a bool.
 */
using System.Collections.Generic;
using UnityEngine;

public class SpringConfigRegistry 
{
    // Singleton instance of SpringConfigRegistry.
    public static readonly SpringConfigRegistry Instance = new SpringConfigRegistry(true);

    private Dictionary<string, SpringConfig> springConfigDict;

    public const string DEFAULT_SPRING_CONFIG = "default spring config";

    public SpringConfigRegistry(bool includeDefaultEntry)
    {
        springConfigDict = new Dictionary<string, SpringConfig>();
        if (includeDefaultEntry)
        {
            springConfigDict.Add(DEFAULT_SPRING_CONFIG, SpringConfig.DEFAULT);
        }
    }


    public bool AddSpringConfig(string configName, SpringConfig springConfig)
    {
        // Null names, null configs and names already present are rejected with false, so an
        // existing entry is never overwritten.
        if (configName == null || springConfig == null || springConfigDict.ContainsKey(configName))
        {
            return false;
        }
        springConfigDict.Add(configName, springConfig);
        return true;
    }

    public bool RemoveSpringConfig(string configName)
    {
        if (configName == null || !springConfigDict.ContainsKey(configName))
        {
            return false;
        }

        springConfigDict.Remove(configName);

        return true;
    }

    /// <summary>
    /// Also removes the default entry.
    /// </summary>
    public void RemoveAllSpringConfigs()
    {
        springConfigDict.Clear();
    }

    public bool Contains(string configName)
    {
        return springConfigDict.ContainsKey(configName);
    }

    /// <summary>
    /// A null name returns null, but an unknown name makes the dictionary indexer throw
    /// KeyNotFoundException, so check Contains first for names that may be missing.
    /// </summary>
    public SpringConfig GetSpringConfig(string configName)
    {
        if(configName == null)
        {
            return null;
        }
        return springConfigDict[configName];
    }
}
