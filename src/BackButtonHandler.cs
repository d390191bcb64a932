/*
 * Each frame, falls back to the system back action when the system back button was pressed and the
 * scene holds no BackButton.
 */
using GardeVik;
using GardeVik.UI;
using UnityEngine;

public class BackButtonHandler : MonoBehaviour
{
    private void Update()
    {
        if(SystemBackButton.WasPressed)
        {
            BackButton[] backButtons = FindObjectsOfType<BackButton>();
            if(backButtons.Length == 0)
            {
                SystemBackButton.InvokeSystemBackAction();
            }
        }
    }
}
