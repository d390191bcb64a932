/*
 * Deactivates its GameObject unless the running platform is in AllowedPlatforms, checking both at
 * Awake and each time it is enabled.
 */
using System.Collections.Generic;
using UnityEngine;

namespace GardeVik.Platform
{
  public class AllowOnPlatforms : MonoBehaviour
  {
    public List<RuntimePlatform> AllowedPlatforms;

    private void Awake()
    {
      RunFilter();
    }

    private void OnEnable()
    {
      RunFilter();
    }

    private void RunFilter()
    {
      if(!AllowedPlatforms.Contains(Application.platform))
        gameObject.SetActive(false);
    }
  }
}
