/*
 * Draws, once per AwakeEx, a number for each configured identifier: either uniform or weighted by
 * the given probabilities. GetRandomNumber then returns that stored value by identifier, so every
 * query in the object's lifetime sees the same draw.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using TordeRel;

public class VehicleRandomValues : InitializationBehaviour
{
    [System.Serializable]
    public class VehicleRandomConfig
    {
        public string identifier;
        public int possibleNumberCount;
        public List<float> probabilities;
        internal int generatedNumber;
    }

    public List<VehicleRandomConfig> randomConfigs = new List<VehicleRandomConfig>();

    protected override IEnumerable AwakeEx()
    {
        yield return base.AwakeEx();
        for (int i = 0; i < randomConfigs.Count; i++)
        {
            VehicleRandomConfig config = randomConfigs[i];
            if (config.possibleNumberCount == 0)
                config.generatedNumber = 0;

            if (config.probabilities.Count == 0)
            {
                //random random
                config.generatedNumber = UnityEngine.Random.Range(0, config.possibleNumberCount);
            }
            else
            {
                TordeRel.Math.ProbabilityList<int> probabilityList = new TordeRel.Math.ProbabilityList<int>();

                //construct prob list
                for (int j = 0; j < config.possibleNumberCount; j++)
                {
                    probabilityList.Add(j, config.probabilities[j]);
                }

                //take
                config.generatedNumber = probabilityList.GetRandomElement();
            }
        }
    }

    /// <summary>
    /// Linear search that returns the first matching identifier. If none matches, it logs an error
    /// and returns 0.
    /// </summary>
    public int GetRandomNumber(string identifier)
    {
        for (int i = 0; i < randomConfigs.Count; i++)
        {
            VehicleRandomConfig re = randomConfigs[i];
            if (re.identifier == identifier)
                return re.generatedNumber;
        }
        Debug.LogError("Identifier for Random number not found! Returning 0! " + identifier);
        return 0;
    }
}
