/*
 * Empty marker component that Item looks up among its children to find its handle.
 */
using UnityEngine;

namespace GardeVik
{
    public class Handle : MonoBehaviour
    {

    }
}
