/*
 * Development module whose F12 key-down handler logs a line only while left Control is held.
 */
using System.Reflection;

using Melvezo;
using Module = Melvezo.Module;

using UnityEngine;

public class SelvirenDevModule : Module
{
    public override void OnRegistered()
    {

    }

    [Handler(KeyCode.F12)]
    void Handler(InputModule.KeyDowned msg)
    {
        if (Input.GetKey(KeyCode.LeftControl) == true)
        {
            Debug.Log("My Debug Key");
        }
    }
}
