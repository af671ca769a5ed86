using System;
using Sirenix.OdinInspector;
using Melvezo;
using UnityEngine;
using UnityEngine.UI;
using ZenviRen.Cutscene;
using DG.Tweening;

namespace ZenviRen.Presentation
{
    /// <summary>
    /// 씬 전환 효과 매니저
    /// </summary>
    public class Transition : Singleton<Transition>
    {
        public EffectType TransitionType;

        EffectData[] db;

        public enum EffectType
        {
            None,
            SimpleFade,
            SimpleCrossFade,
            SimpleMoveLeft,
            SimpleMoveRight,
            SimpleMoveTop,
            SimpleMoveBottom,
            SlideDown,
            SlideUp,
            SlideLeft,
            SlideRight,
            VerticalOut,
            BoxOut,
            BoxIn,
            PageCurl,
            Random
        }

        /// <summary>
        /// sequential: 순차적 전환(이전 씬 사라지고 다음 씬 나타남), cross: 교차 전환(이전 씬 사라지는 동안 다음 씬 나타남)
        /// </summary>
        public enum TimingType
        {
            Sequential,
            Cross
        }

        /// <summary>
        /// 두 이미지에 애니메이션을 입힐 때 각 효과 시작전에 무엇을 세팅할 지 결정함. 기본 값은 null
        /// </summary>
        /// <param name="prevImage"></param>
        /// <param name="nextImage"></param>
        /// <param name="onUpdate"></param>
        /// <param name="onComplete"></param>
        /// <param name="initProgress"></param>
        public delegate void BeginTransitAction(RawImage prevImage, RawImage nextImage, Action onUpdate, Action onComplete, float initProgress = 0f);



        /// <summary>
        /// 효과에 사용될 옵션 정의 클래스
        /// * Effect = Fade, CrossFade, Slide
        /// </summary>
        public class EffectData
        {
#if UNITY_EDITOR
            [ShowInInspector]
#endif
            public float CurrentProgress { get; set; } = 0f;

            /// <summary>
            /// 효과 지속시간
            /// </summary>
            public float Duration = 1;
            /// <summary>
            /// 전환 방식 sequential(순차적), cross(교차적) 
            /// </summary>
            public TimingType Timing = TimingType.Sequential;
            /// <summary>
            ///  전환 방식이 sequential(순차적)일 경우 필요. nextImage 효과가 먼저 수행되고 prevImage 효과가 나중에 수행됨.
            ///  전환 방식에 따라 다른 방식으로 생각하면 쉬움
            /// cross: prevImage(나가는것 fade-out||slide-out), nextImage(들어오는것 fade-in||slide-in)
            /// sequential: nextImage(나가는것 fade-out||slide-out), prevImage(들어오는것 fade-in||slide-in)
            /// </summary>
            public bool InversePrevNextOrder = false;

            /// <summary>
            /// 효과에 적용한 material. 각 transform 효과의 action에서 shader를 바꾸는게 번거로우니 여기서 순차 분배하기로 함
            /// </summary>
            public Material PrevImageMaterial = null,
                NextImageMaterial = null;

            /// <summary>
            /// 효과 배경 색 초기화
            /// </summary>
            public Color BgImageInitColor = Color.white;

            /// <summary>
            /// prevImage 색 초기화
            /// </summary>
            public Color PrevImageInitColor = Color.white;

            /// <summary>
            /// nextImage 색 초기화
            /// </summary>
            public Color NextImageInitColor = Color.white;

            /// <summary>
            /// 다음 image를 screenshot을 찍어서 씬 전환효과 재생할 것인지
            /// </summary>
            public bool UseNextImageCapture = false;

            public Action<RawImage, Action> BeginTransitIn = null,
                BeginTransitOut = null;

            public BeginTransitAction BeginTransit = null;

            //기존 Book Curl 용
            public Action<RawImage, RawImage, Vector2> OnTouchBegin;
            public Action<RawImage, RawImage, Vector2, Action> OnTouchTracking;
            public Action<RawImage, RawImage, Action<bool>> OnTouchReleased;
        }

        public Transition()
        {
            InitDB();
        }

        /// <summary>
        /// 트랜지션 효과 정보 회수
        /// </summary>
        /// <param name="type"></param>
        /// <returns></returns>
        public EffectData GetData(EffectType type)
        {
            if (type == EffectType.Random)
            {
                type = (EffectType)RandomEx.Random.Next((int)EffectType.None, (int)EffectType.Random);
                Debug.Log("Random Transition: " + type);
            }

            return db[(int)type];
        }


        /// <summary>
        /// 사전 병렬 배열 만들기
        /// </summary>
        void InitDB()
        {
            db = new EffectData[Enum.GetValues(typeof(EffectType)).Length];

            //EffectType.None = 현재 씬으로 넘어갈때
            db[(int)EffectType.None] = null;

            //EffectType.SimpleFade = 다음씬 페이드인
            db[(int)EffectType.SimpleFade] = MakeSimpleFade();

            //EffectType.SimpleCrossFade = 다음씬 크로스 
            db[(int)EffectType.SimpleCrossFade] = MakeSimpleCrossFade();

            //EffectType.SimpleMoveLeft = 다음씬 Left 슬라이딩
            db[(int)EffectType.SimpleMoveLeft] = MakeSimpleMove(new Vector2(-1, 0));

            //EffectType.SimpleMoveRight = 다음씬 Right 슬라이딩
            db[(int)EffectType.SimpleMoveRight] = MakeSimpleMove(new Vector2(1, 0));

            //EffectType.SimpleMoveTop = 다음씬 Top 슬라이딩
            db[(int)EffectType.SimpleMoveTop] = MakeSimpleMove(new Vector2(0, -1));

            //EffectType.SimpleMoveBottom = 다음씬 Bottom 슬라이딩
            db[(int)EffectType.SimpleMoveBottom] = MakeSimpleMove(new Vector2(0, 1));

            //EffectType.SlideDown = 위에서 아래로 덮기
            db[(int)EffectType.SlideDown] = MakeSlide(true, calcBottom: p => 1 - p);

            //EffectType.SlideUp = 아래에서 위로 덮기
            db[(int)EffectType.SlideUp] = MakeSlide(true, calcTop: p => p);

            //EffectType.SlideLeft = 오른쪽에서 왼쪽으로 덮기
            db[(int)EffectType.SlideLeft] = MakeSlide(true, calcLeft: p => 1 - p);

            //EffectType.SlideRight = 왼쪽에서 오른쪽으로 덮기
            db[(int)EffectType.SlideRight] = MakeSlide(true, calcRight: p => p);

            //EffectType.VerticalOut = 가운데가 한 줄로 사라짐
            db[(int)EffectType.VerticalOut] = MakeSlide(true, p => -p * 0.5f + 0.5f, p => p * 0.5f + 0.5f);

            //EffectType.BoxOut
            db[(int)EffectType.BoxOut] = MakeSlide(true, p => -p * 0.5f + 0.5f, p => p * 0.5f + 0.5f, p => p * 0.5f + 0.5f, p => -p * 0.5f + 0.5f);
            //EffectType.BoxIn
            db[(int)EffectType.BoxIn] = MakeSlide(false,  p => p * 0.5f, p => -p * 0.5f + 1f, p => -p * 0.5f + 1f, p => p * 0.5f);

            //EffectType.PageCurl
            db[(int)EffectType.PageCurl] = MakePageCurl();
        }

        /// <summary>
        /// 슬라이드 전환 생성
        /// </summary>
        /// <param name="applyToNext">다음씬쪽에 적용한다</param>
        /// <param name="calcLeft">진행상황 -> nextImage left 함수</param>
        /// <param name="calcRight">진행상황 -> nextImage right 함수</param>
        /// <param name="calcTop">진행상황 -> nextImage top 함수</param>
        /// <param name="calcBottom">진행상황 -> nextImage bottom 함수</param>
        /// <returns></returns>
        static EffectData MakeSlide(bool applyToNext, Func<float, float> calcLeft = null, Func<float, float> calcRight = null,
            Func<float, float> calcTop = null, Func<float, float> calcBottom = null)
        {
            var data = new EffectData();

            data.Timing = TimingType.Cross;
            data.Duration = 0.5f;
            data.BgImageInitColor = Color.white;
            data.InversePrevNextOrder = !applyToNext;
            data.PrevImageInitColor = Color.white;
            data.NextImageInitColor = Color.white;
            data.UseNextImageCapture = applyToNext;

            data.BeginTransit = (prevImage, nextImage, onUpdate, onComplete, initProgress) =>
            {
                var target = applyToNext ? nextImage : prevImage;

                var mesh = target.GetComponent<SceneTransitionMesh>();
                mesh.ModifyMeshAction = (vh, rectTr, progress) =>
                {
                    var start = vh.currentVertCount;

                    var corners = new Vector3[4];
                    rectTr.GetLocalCorners(corners);
                    var minX = corners[0].x;
                    var maxX = corners[3].x;
                    var maxY = corners[1].y;
                    var minY = corners[0].y;
                    var z = corners[0].z;
                    var w = maxX - minX;
                    var h = maxY - minY;


                    var left = calcLeft == null ? 0 : calcLeft(progress);
                    var right = calcRight == null ? 1 : calcRight(progress);
                    var top = calcTop == null ? 1 : calcTop(progress);
                    var bottom = calcBottom == null ? 0 : calcBottom(progress);

                    //forward 장치 추가
                    var bottomY = (corners[1].y - corners[0].y) * (1 - progress) + corners[0].y;
                    corners[0].y = bottomY;
                    corners[3].y = bottomY;


                    vh.AddVert(new Vector3(left * w + minX, bottom * h + minY, z), Color.white, new Vector2(left, bottom));
                    vh.AddVert(new Vector3(left * w + minX, top * h + minY, z), Color.white, new Vector2(left, top));
                    vh.AddVert(new Vector3(right * w + minX, top * h + minY, z), Color.white, new Vector2(right, top));
                    vh.AddVert(new Vector3(right * w + minX, bottom * h + minY, z), Color.white, new Vector2(right, bottom));

                    vh.AddTriangle(start, start + 1, start + 2);
                    vh.AddTriangle(start + 2, start + 3, start);
                };
                mesh.Progress = 0;

                var tween = target.DOFade(1f, data.Duration);
                tween.Goto(initProgress, true);
                if (onUpdate != null) onUpdate();

                tween.OnUpdate(() =>
                {
                    mesh.Progress = tween.ElapsedPercentage();
                    if (onUpdate != null) onUpdate();
                });
                tween.OnComplete(() =>
                {
                    mesh.ModifyMeshAction = null;
                    if (onComplete != null) onComplete();
                });
            };
            return data;
        }

        static EffectData MakeSimpleMove(Vector2 direction)
        {
            var data = new EffectData();

            data.Timing = TimingType.Cross;
            data.Duration = 0.5f;
            data.BgImageInitColor = Color.white;
            data.PrevImageInitColor = Color.white;
            data.NextImageInitColor = Color.white;
            data.UseNextImageCapture = true;

            data.BeginTransit = (prevImage, nextImage, onUpdate, onComplete, initProgress) =>
            {
                var srcRect = prevImage.rectTransform.rect;
                var sizeDirection = Vector2.Scale(srcRect.size, direction);

                var delta = new Vector3(sizeDirection.x, sizeDirection.y);

                var orgPrevImagePos = prevImage.gameObject.transform.localPosition;
                var orgNextImagePos = nextImage.gameObject.transform.localPosition;

                prevImage.gameObject.transform.DOLocalMove(prevImage.gameObject.transform.localPosition + delta, data.Duration);
                nextImage.gameObject.transform.localPosition = orgNextImagePos - delta;
                var tween = nextImage.gameObject.transform.DOLocalMove(orgNextImagePos, data.Duration);
					
                if (onUpdate != null) tween.OnUpdate(onUpdate.Invoke);
                tween.OnComplete(() =>
                {
                    if (onComplete != null) onComplete.Invoke();

                    prevImage.gameObject.transform.localPosition = orgPrevImagePos;
                    nextImage.gameObject.transform.localPosition = orgNextImagePos;
                });
            };
            return data;
        }

        static EffectData MakeSimpleCrossFade()
        {
            var data = new EffectData();

            data.Timing = TimingType.Cross;
            data.Duration = 0.5f;
            data.BgImageInitColor = Color.black;
            data.PrevImageInitColor = Color.white;
            data.NextImageInitColor = Color.clear;
            data.UseNextImageCapture = true;

            data.BeginTransit = (prevImage, nextImage, onUpdate, onComplete, initProgress) =>
            {
                prevImage.DOColor(Color.clear, data.Duration);
                var tween = nextImage.DOColor(Color.white, data.Duration);
                tween.Goto(initProgress, true);
                if (onUpdate != null) tween.OnUpdate(onUpdate.Invoke);
                if (onComplete != null) tween.OnComplete(onComplete.Invoke);
            };
            return data;
        }

        static EffectData MakeSimpleFade()
        {
            var data = new EffectData();

            data.Timing = TimingType.Sequential;
            data.Duration = 0.25f;
            data.PrevImageInitColor = Color.white;

            data.BeginTransitIn = (image, onComplete) =>
            {
                Tween tween = image.DOColor(Color.black, data.Duration / 2);
                if (onComplete != null) tween.OnComplete(onComplete.Invoke);
            };

            data.NextImageInitColor = Color.black;

            data.BeginTransitOut = (image, onComplete) =>
            {
                var tween = image.DOFade(0, data.Duration / 2);
                if (onComplete != null) tween.OnComplete(onComplete.Invoke);
            };

            return data;
        }

        static EffectData MakePageCurl()
        {
            var bookCurlEffectDataFactory = new ComicsPageCurlEffectDataFactory();
            return bookCurlEffectDataFactory.Create();
        }
    }
}
