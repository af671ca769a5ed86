/*
 * Builds and drives the shop screen's scrolling list of item groups in response to messages. Each
 * shop type gets one ShopItemGroup instance under the scroll content, tracked in a dictionary
 * keyed by that type; add, update, remove, clear and scroll-to handlers all go through this
 * dictionary. Tweens for the black cover fade and the category scroll are registered in
 * ActiveTweenPool. An input blocker is shown while scrolling or buying and hidden when the scroll
 * tween or purchase completes.
 */
using UnityEngine;
using Melvezo;
using static ZenviRen.Presentation.SceneTransition;
using static ZenviRen.UI.Modal.ModalModule;
using UnityEngine.UI;
using System.Collections;
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using static ZenviRen.UI.Shop.ShopMessage;
using DG.Tweening;
using IxmeZa;

namespace ZenviRen.UI.Shop
{
	public class ShopUI : MVUIPartBehaviour
	{
		[SerializeField] private GameObject inputBlock;
		#region Messages
		/// <summary>
		/// Shared payload for both AddShopGroup and UpdateShopGroup, which pass the same title,
		/// comment, refresh and cost data to the group.
		/// </summary>
		public class ShopGroupMessage : MessageBase
		{
			string shopType;
			List<ShopItemUIData> dataList;
			public string Comment;
			ShopItemGroup.RefreshData refresh;
			public string CostType;

            public string ShopType
            {
                get
                {
                    return this.shopType;
                }

                set
                {
                    this.shopType = value;
                }
            }

            public List<ShopItemUIData> DataList
            {
                get
                {
                    return this.dataList;
                }

                set
                {
                    this.dataList = value;
                }
            }

            public ShopItemGroup.RefreshData Refresh
            {
                get
                {
                    return this.refresh;
                }

                set
                {
                    this.refresh = value;
                }
            }
        }

        public class AddShopGroup : ShopGroupMessage { }
		public class UpdateShopGroup : ShopGroupMessage { }


		public class RemoveShopGroup : MessageBase
		{
			string shopType;

			public string ShopType
			{
				get
				{
					return this.shopType;
				}

				set
				{
					this.shopType = value;
				}
			}
		}

		/// <summary>
		/// Carries no data; it removes every registered group at once.
		/// </summary>
		public class ClearShopGroup : MessageBase { }

		public class MoveToCategory : MessageBase
		{
			public string ShopType;
		}
	
		/// <summary>
		/// 상점 아이템 찾음. Item과 Path 프로퍼티가 값으로 채워진다.
		/// </summary>
		public class FindShopItemPathByName : QueryBase
		{
			[QueryReply] public GameObject Item;
			public string Name;
			[QueryReply] public string Path;
		}

		/// <summary>
		/// 어떤 상점에 아이템이 있는지 여부
		/// </summary>
		public class AskShopItemExist : SuccessRequestBase
		{
			public string ShopType;
		}

		public class EnableInputBlock : MessageBase { }
		public class DisableInputBlock : MessageBase { }

		public class AddBannerGroup : MessageBase
		{
			public string BannerPath;
        }

        #endregion


		[SceneObject("./ScrollRect")]
        MVScrollRect scrollRect;
		[SceneObject("./ScrollRect/Viewport/Content")]
		ContentSizeFitter scrollRectSizeFitter;

		// MailUI가 없을때 상점 자동화 테스트 시 Mail버튼 참조가 없어서 에러남. null체크를 위해 readonly 조건으로 참조만 하도록 수정
		[SceneObject("./TopInfomation/MailButton")]
		[HideInInspector]
		public readonly Button MailButton;
		[SceneObject("./BlackCover")]
		Image blackCover;

		/// <summary>
		/// One group per shop type. Banners added by AddBannerGroup are placed under the same
		/// content but are not tracked here.
		/// </summary>
		Dictionary<string, ShopItemGroup> shopItemGroups = new Dictionary<string, ShopItemGroup>();
		readonly float MOVE_TO_DURATION;

		[MethodImpl(MethodImplOptions.NoInlining)]
		public void Init ()
		{
			// MailButton must be bound before Init runs, or this listener registration fails on a
			// null reference.
			MailButton.onClick.AddListener(() =>
			{
				new OpenMailBoxPopup().Dispatch();
			});
		}
		#region MessageHandlers
		[Handler]
		void Handler (CompletedTransition msg)
		{
			// Kills any fade still running on the cover before a new one starts, so two fades
			// never fight over its alpha.
			ActiveTweenPool.Instance.Kill(blackCover.GetHashCode(), false);

			Tweener cur;
			cur = blackCover.DOFade(0, 0.5f);
			cur.OnComplete(() => {
				blackCover.SetActive(false);
			});

			// The tween is keyed by the cover's hash code, which lets the Kill call above find it
			// on the next transition.
			ActiveTweenPool.Instance.Add(blackCover.GetHashCode(), cur);
		}

		[Handler]
		void Handler (AddShopGroup msg)
		{
			// The group is created and initialised before it is registered, so a ShopType that is
			// already present makes Dictionary.Add throw after the instance already sits in the
			// content.
			ShopItemGroup group = Instantiate<ShopItemGroup>(BundleResources.Load<ShopItemGroup>("Prefabs/UI/ShopItemGroup"), scrollRect.content.transform);
			group.InitTitle(msg.ShopType, msg.Comment, msg.Refresh, msg.CostType);
			group.InitItemList(msg.ShopType, msg.DataList);
			group.name += "_" + msg.ShopType;
			shopItemGroups.Add(msg.ShopType, group);

			// 강제 Layout Reculuation. HorizontalOrVerticaLayout을 가진 GameObject 하위 구조가 바뀌면 Layout 컴포넌트가 비활성화 됐다 재 활성화된다.
			// 아래 코드는 그런 상황이 발생했을 때 Layout의 박스 크기 조정 위치 변경이 바로 영향있게 만들어중
			scrollRectSizeFitter.enabled = false;
			scrollRectSizeFitter.enabled = true;
		}

		[Handler]
		void Handler(UpdateShopGroup msg)
		{
			// Only an existing group is refreshed in place. An unknown ShopType is logged and the
			// relayout below is skipped.
			if (shopItemGroups.ContainsKey(msg.ShopType))
			{
				ShopItemGroup group = shopItemGroups[msg.ShopType];
				group.InitTitle(msg.ShopType, msg.Comment, msg.Refresh, msg.CostType);
				group.InitItemList(msg.ShopType, msg.DataList);
				group.name += "_" + msg.ShopType;
			}
			else
			{
				Debug.LogError(string.Format("<UI> {0} {1} UpdateShopGroup : 등록된 키가 없습니다", GetType().Name, this.name));
				return;
			}

			scrollRectSizeFitter.enabled = false;
			scrollRectSizeFitter.enabled = true;
		}


		[Handler]
		void Handler(RemoveShopGroup msg)
		{
			if(shopItemGroups.ContainsKey(msg.ShopType))
			{
				ShopItemGroup group = shopItemGroups[msg.ShopType];
				// Detaching takes the group out of the content's layout right away, before the
				// size fitter toggle below recalculates.
				group.transform.SetParent(null);
				group.DestroySelf();
				shopItemGroups.Remove(msg.ShopType);
			}
			else
			{
				Debug.LogError(string.Format("<UI> {0} {1} RemoveShopGroup : 등록된 키가 없습니다", GetType().Name, this.name));
				return;
			}

			scrollRectSizeFitter.enabled = false;
			scrollRectSizeFitter.enabled = true;
		}


		[Handler]
		void Handler(ClearShopGroup msg)
		{
			foreach (var item in shopItemGroups)
			{
				item.Value.DestroySelf();
			}

			shopItemGroups.Clear();
			// Also removes content children that were never in the dictionary, such as banner
			// groups.
			scrollRect.content.ClearChildren();
		}


		[Handler]
		void Handler(MoveToCategory msg)
		{
			if (!shopItemGroups.ContainsKey(msg.ShopType))
			{
				Debug.LogError(string.Format("<UI> {0} {1} MoveToCategory : 등록된 키가 없습니다", GetType().Name, this.name));
				return;
			}

			ShopItemGroup group = shopItemGroups[msg.ShopType];

			// Children of a vertical layout sit at negative local Y. Negating the Y value and
			// padding turns it into the upward offset the content needs.
			float posY = group.GetComponent<RectTransform>().localPosition.y;
			int paddingTop = scrollRect.content.GetComponent<VerticalLayoutGroup>().padding.top;

			Rect contentRect = this.scrollRect.content.rect;

			// Content sizeFitter 부모문제가 있었을 때의 문제 해결
			
			float maxmumMoveY = contentRect.height - scrollRect.viewport.rect.height;

			Tweener cur;
			// Example: a group at y=-800 with top padding 20 targets 780. With content 2000 high
			// and viewport 600, the limit is 1400, so the target stays 780. A group at y=-1900
			// would give 1880, which is clamped to 1400.
			cur = scrollRect.content.DOAnchorPosY(Mathf.Min((posY + paddingTop) * -1, maxmumMoveY), MOVE_TO_DURATION);
			cur.SetEase(Ease.InOutCubic);
			// While the scroll tween runs, user dragging is off and the input block is raised.
			// Both are restored on completion.
			cur.OnStart(() => {
				scrollRect.enabled = false;
				inputBlock.SetActive(true);
			});
			cur.OnComplete(() => {
				scrollRect.enabled = true;
				inputBlock.SetActive(false);
			});

			ActiveTweenPool.Instance.Add(this.GetHashCode(), cur);
		}

		[Handler]
		void Handler(EnableInputBlock msg)
		{
			inputBlock.SetActive(true);
		}

		[Handler]
		void OnHandle(CompleteBuyShopItem msg)
		{
			inputBlock.SetActive(false);
		}

		[Handler]
		void Handler(DisableInputBlock msg)
		{
			inputBlock.SetActive(false);
		}

		[Handler]
		bool Handler(FindShopItemPathByName msg)
		{
			// Returns the first match in dictionary enumeration order and fills Item and Path.
			// Returns false if no group has an item with that name.
			foreach (var item in shopItemGroups)
			{
				ShopItemGroup group = item.Value;
				GameObject target = group.FindItemByName(msg.Name);

				if (target != null)
				{
					GameObject shopItem = target;
					string path = "/" + target.name;
					// Walks up to the scene root and prepends each name. For example, an item
					// under Canvas and then ShopUI gives "/Canvas/ShopUI/Item".
					while (target.transform.parent != null)
					{
						target = target.transform.parent.gameObject;
						path = "/" + target.name + path;
					}

					msg.Item = shopItem;
					msg.Path = path;

					return true;
				}
			}
			return false;
		}

		[RequestHandler] private IEnumerator Handler (AskShopItemExist request)
		{
			// Polls once per frame until a group for the requested ShopType is registered, then
			// replies true. A ShopType that never appears keeps this loop waiting.
			while (true)
			{
				if(shopItemGroups != null)
				{
					if(shopItemGroups.ContainsKey(request.ShopType))
					{
						yield return Exit.ReplyResult(request, true);
					}
				}
				yield return null;
			}
		}

		[Handler]
		void Handler (AddBannerGroup msg)
		{
			// An empty path or a failed load adds nothing.
			if (!msg.BannerPath.IsNullOrEmpty())
			{
				GameObject instBannerGroup;
				instBannerGroup = BundleResources.Load<GameObject>(msg.BannerPath);

				if (instBannerGroup != null)
				{
					Instantiate(instBannerGroup, scrollRect.content.transform);
				}
			}
		}

		#endregion

	}
}
