/*
 * Quits the application on the frame Escape is first pressed.
 */
using UnityEngine;

public class AndroidKeyInputHandler : CoreMonoBehaviour
{
    void Update()
    {
        if (Input.GetKeyDown(KeyCode.Escape)) {
            Application.Quit();
        }
    }
}
