using ZenviRen.Localization;
using ZenviRen.Sound;
using EvtaRel;
using Melvezo;
using DG.Tweening;
using IxmeZa;
using static MVStateModule;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

namespace ZenviRen.UI.Modal
{
    public class AlertGoalPopup : BasePopup
    {
        [SceneObject("./Background")]
        private BackgroundTrigger bgTrigger;
        
        [SceneObject("./")]
        private StateSelector.StateSelector_V3 selector;
        
        [SceneObject("./Text_Comment")]
        private Text commentText;
        
        [SceneObject("./Button_Move")]
        private Button moveButton;
        
        private ClearGoalData clearGoalData;

        public static bool IsShow { get; private set; }

        protected override void Awake()
        {
#if UNITY_EDITOR || DEVELOPMENT_BUILD
            IsSytemPopup = true;
#endif
            
            base.Awake();
            
            if (!enabled)
                return;
            
            bgTrigger.SetActive(false);
            
            moveButton.onClick.AddListener(() =>
                                    {
                                        SoundModule.PlayUISound(UISound.Confirm, moveButton.gameObject);

                                        var eve = new MoveToGoal()
                                                  {
                                                      ClearGoalData = clearGoalData
                                                  };
                                        eve.Dispatch();
                                        
                                        moveButton.interactable = false;
                                        
                                        if (GameSystem.FindModule<TutorialModule>() is {IsPlaying: true})
                                            return;
                                        
                                        switch(clearGoalData.Move)
                                        {
                                            case State.MainMenu:
                                                new ClearHistory(){IsForce = true}.Dispatch();
                                                break;
                                        }
                                    });
            
            OnOpen = () =>
                     {
                        new ClosePopup().DelayedDispatch(3);
                     };
        }

        protected override void OnDestroy()
        {
            base.OnDestroy();
            IsShow = false;
        }

        public void Initialize(ClearGoalData clearGoalData)
        {
            IsShow = true;
            
            this.clearGoalData = clearGoalData;
            
            commentText.CheckDefaultFont().text = clearGoalData.Comment;
            
            Open();
        }
        
        public override Tween GetOpenSequence()
        {
            Sequence seq = DOTween.Sequence();
            
            seq.AppendCallbackFix(() => { selector.Set("ShowAlert"); });
         
            return seq;
        }

        public override Tween GetCloseSequence()
        {
            if (null == gameObject)
            {
                return null;
            }
            
            Sequence seq = DOTween.Sequence();
            
            seq.Append(DOTween.To(() => 0f, v => {}, 0f, 0.0001f));
            
            seq.AppendCallbackFix(() => { selector.Set("HideAlert"); });

            seq.Join(DOTween.To(() => 0f, v => {}, 0f, 0.5f));
            
            return seq;
        }

        [Handler]
        private void OnHandle(ClosePopup msg)
        {
            Close();
        }

        public class ClosePopup : MessageBase
        {
            
        }    
        
        public class MoveToGoal : MessageBase
        {
            public ClearGoalData ClearGoalData; 
        }
    }
}
