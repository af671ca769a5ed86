/*
 * Runs registered per-key callbacks each frame while IsEnabled is set, allowing at most one
 * callback per key. On the first switch into the main menu it can, depending on the StartFrom
 * config value, start an AI practice duel or dispatch a switch to the deck editor.
 */
using System.Collections.Generic;

using Melvezo;

using UnityEngine;

using Debug = UnityEngine.Debug;

public class GameDevAssistsModule : Module
{
    public bool IsEnabled { get; set; }
    public delegate void Callback();
    private Dictionary<KeyCode, Callback> service = new Dictionary<KeyCode, Callback>();

    private MVStateModule.State lastState;

    public override void OnRegistered()
    {

    }

    public override void Update()
    {
        // The anyKeyDown check means the per-key scan only runs on frames where some key went
        // down; several callbacks can fire in the same frame.
        if (IsEnabled && Input.anyKeyDown)
        {
            foreach (KeyValuePair<KeyCode, Callback> p in service)
            {
                if (Input.GetKeyDown(p.Key))
                {
                    p.Value();
                }
            }
        }
    }

    public bool Register(KeyCode k, Callback c)
    {
        if (service.ContainsKey(k))
        {
            Debug.Log($"Key {k.ToString()} is alleady registered");
            return false;
        }
        service[k] = c;
        return true;
    }

    public bool Unregister(KeyCode k)
    {
        if (service.ContainsKey(k))
        {
            service.Remove(k);
            return true;
        }
        Debug.Log($"Key {k.ToString()} is not registerd");
        return false;
    }

    [Handler(HandlerPriority.Initial)]
    public bool OnStateChanged(MVStateModule.SwitchToState msg)
    {
        // lastState starts at None and is set only below, so the redirect runs once, on the first
        // MainMenu switch; later switches return false.
        if (lastState != MVStateModule.State.None)
            return false;
        if (msg.State != MVStateModule.State.MainMenu)
            return false;
        lastState = msg.State;
        // A null value, or any value other than the two names below, falls through to false.
        string startFrom = GameSystem.Config.Get("StartFrom");
        if (startFrom != null)
        {
            switch (startFrom)
            {
                case "AIPractice":
                    ZenviRen.DuelScene.DuelFactory.CreateDuel(false);
                    return true;
                case "DeckEditor":
                    new MVStateModule.SwitchToState(MVStateModule.State.DeckEditor).Dispatch();
                    return true;
            }
        }
        return false;
    }
}
