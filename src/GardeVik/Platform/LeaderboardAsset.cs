/*
 * Defines a leaderboard asset that carries only PlatformAsset's identifiers.
 */
using UnityEngine;

namespace GardeVik.Platform
{
  [CreateAssetMenu]
  public class LeaderboardAsset : PlatformAsset
  {
  
  }
}
