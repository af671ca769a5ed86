using System.Collections.Generic;
using Melvezo;
using UnityEngine;
using ZenviRen;
using ZenviRen.UI.Modal;
using ZenviRen.UI.Shop;

public partial class RandomBoxMainPresentation
{
    /// <summary>
    /// Input states of the box: idle, pressed, dragging.
    /// </summary>
    private enum RandomBoxEventState
    {
        Default,
        Pushed,
        Drag,
    }

    private readonly FSM<RandomBoxEventState> randomBoxEventFSM = new FSM<RandomBoxEventState>();

    [Injection] private MainUIModule mainUi;
    [Injection] private ModalModule modalModule;

    private Camera gameCamera;
    private RandomBoxComponent boxComponent;
    private RandomBoxPresentationData boxData;
    private RandomBoxPresentationBase controller;
    private GameObject lensFlare;
    private bool isSetup;
    /// <summary>
    /// The main menu state before the presentation, restored when it ends.
    /// </summary>
    private ZenviRen.UI.MainMenu.State mainMenuState;

    /// <summary>
    /// How many of each card the box holds; the items count down as they are opened.
    /// </summary>
    public Dictionary<string, int> CardCounts { get; private set; }
}
