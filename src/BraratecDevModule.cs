/*
 * Development module with a handler for the F12 key-down message that logs a debug line only while
 * left Control is held.
 */
using System.Reflection;

using Melvezo;
using Module = Melvezo.Module;

using UnityEngine;

public class BraratecDevModule : Module
{
    public override void OnRegistered()
    {
        Debug.Log("DevModule.OnRegistered(): ");
    }

    [Handler(KeyCode.F12)]
    void Handler(InputModule.KeyDowned msg)
    {
        if (Input.GetKey(KeyCode.LeftControl) == true)
        {
            Debug.Log("Debug Key");
        }
    }
}
