/*
 * On Awake, deactivates this GameObject when the name of the current quality level appears in the
 * configured list; names must match exactly, including case.
 */
using UnityEngine;

using System.Linq;

public class DisableGameObjectForQualityLevel : MonoBehaviour
{
    public string[] disableForQualityLevels;

    void Awake()
    {
        int qualityLevelIndex = QualitySettings.GetQualityLevel();
        string qualityLevelName = QualitySettings.names[qualityLevelIndex];
        if(this.disableForQualityLevels.Contains(qualityLevelName))
        {
            gameObject.SetActive(false);
        }
    }
}
