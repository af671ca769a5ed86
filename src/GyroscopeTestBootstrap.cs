/*
 * Sets up a gyroscope test scene around a card detail view. Awake initializes GameSystem,
 * registers a GyroModule and this object so its Handler method gets messages, runs both DB init
 * phases, wires the scene objects and opens the card. The ChangeCard button shows the search box,
 * and a ChangeCardCall message hides it and loads the named card before reopening the view.
 */
using ZenviRen;
using ZenviRen.Data;
using ZenviRen.DebugMenu;
using ZenviRen.DuelScene;
using EvtaRel.Data;
using Melvezo;
using UnityEngine;
using UnityEngine.UI;

internal partial class GyroscopeTestBootstrap : MonoBehaviour
{
    private void Awake()
    {
        GameSystem.Initialize();
        GameSystem.RegisterModule( new GyroModule(), ModulePriority.Default );
        GameSystem.RegisterObject( this );
        DB.PreAssetBundleInit();
        DB.PostAssetBundleInit();
        cardSprite = GameObjectEx.Find<CardViewDetailLayout>( "CARD_Detail" );
        cardSprite.gameObject.AddComponent<GyroscopeDetailCard>();
        var fx = GameObjectEx.Find<Transform>( "FxRoot" );
        fx.ClearChildren();
        var changeButton = GameObjectEx.Find<Button>( "ChangeCard" );
        changeButton.onClick.AddListener( ChangeCard );
        searchBox = GameObjectEx.Find<SearchBox>( "Canvas/CharacterSearch" );
        Open();
    }


    private void ChangeCard()
    {
        searchBox.gameObject.SetActive( true );
        searchBox.InitCardSearchForGyroSetup();
    }

    private void Open()
    {
        new GyroscopeDetailCard.Open( cardSprite.gameObject ).Dispatch(null);
    }
    
    [ Handler ]
    private void OnHandle( ChangeCardCall msg )
    {
        searchBox.gameObject.SetActive( false );
        // An empty name or a name the card repository doesn't know leaves the current card on
        // screen.
        if(msg.CardName.IsNullOrEmpty()) return;
        var cardData = DB.CardDataRepository.GetCardData( msg.CardName );
        if ( cardData == null ) return;
        cardSprite.Set(cardData);
        
        Open();
    }

    public partial class ChangeCardCall : MessageBase { }
}
