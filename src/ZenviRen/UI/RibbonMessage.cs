/*
 * Queued ribbon banners. Every instance registers in a static list, and its type is the union of
 * the flag types of its ribbon variants. Show picks an instance whose type overlaps the requested
 * flags, enqueues the text and activates the object. Update then takes each message through Ready,
 * Show and Hide: it swaps the visible variant, waits while the Show animation plays, then plays
 * Hide. The object deactivates once Hide ends with an empty queue. JumpTime and SetTimeScale move
 * the animator and the wait together.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using ZenviRen.Localization;
using ZenviRen.Presentation;
using Melvezo;
using UnityEngine;
using UnityEngine.UI;
namespace ZenviRen.UI
{
	public partial class RibbonMessage : MonoBehaviour, IHolderable
	{
		[Flags]
		public enum Type { RibbonB_1 = 1 << 0, RibbonB_2 = 1 << 1, RibbonC_1 = 1 << 2, RibbonC_2 = 1 << 3, BattleLog_1 = 1 << 4 }
		public enum State { Ready, Show, Hide }

		[SerializeField] private List<RibbonMessage.RibbonObj> ribbonObjList = new List<RibbonMessage.RibbonObj>();
		// Seconds a message stays; fastDelay while more messages wait.
		[SerializeField] private float defaultDelay = 2f;
		[SerializeField] private float fastDelay = 1f;
		private RibbonMessage.Type type;
		private RibbonMessage.State state;
		private Animator animator;
		private Queue<RibbonMessage.MessageInfo> messageQueue = new Queue<RibbonMessage.MessageInfo>();
		private float remainWait;
		private float timeScale = 1f;

		public static RibbonMessage Get(RibbonMessage.Type type)
		{
			foreach (RibbonMessage ribbonMessage in RibbonMessage.ribbonMessageList)
			{
				// Flag overlap: an instance built from RibbonB_1 and RibbonC_1 has type 5, and it
				// matches a RibbonC_1 request because 5 & 4 = 4.
				if ((ribbonMessage.type & type) > (RibbonMessage.Type)0)
				{
					return ribbonMessage;
				}
			}
			return null;
		}

		public static void Show(string text, RibbonMessage.Type type, IEnumerator showComplete = null)
		{
			RibbonMessage ribbonMessage = null;
			// Keeps the last overlapping instance, whereas Get returns the first one.
			foreach (RibbonMessage candidate in RibbonMessage.ribbonMessageList)
			{
				if ((candidate.type & type) > (RibbonMessage.Type)0)
				{
					ribbonMessage = candidate;
				}
			}
			if (ribbonMessage == null)
			{
				Debug.Log(string.Format("There are no {0} ribbons in Hierachy.", type.ToString()));
				return;
			}
			ribbonMessage.messageQueue.Enqueue(new RibbonMessage.MessageInfo(text, type, showComplete));
			// Activating the object lets Update run, and Update drains the queue.
			ribbonMessage.gameObject.SetActive(true);
		}

		public static bool IsShown()
		{
			foreach (RibbonMessage ribbonMessage in RibbonMessage.ribbonMessageList)
			{
				if (ribbonMessage.gameObject.activeSelf)
				{
					return true;
				}
			}
			return false;
		}

		private void Awake()
		{
			using (List<RibbonMessage.RibbonObj>.Enumerator enumerator = this.ribbonObjList.GetEnumerator())
			{
				while (enumerator.MoveNext())
				{
					RibbonMessage.RibbonObj ribbonObj = enumerator.Current;
					this.type |= ribbonObj.type;
				}
			}
			this.animator = base.GetComponent<Animator>();
			// Starts hidden until Show activates it, but stays registered in the list.
			base.gameObject.SetActive(false);
			RibbonMessage.ribbonMessageList.Add(this);
			Holder.Add(this);
		}

		private void OnDestroy()
		{
			RibbonMessage.ribbonMessageList.Remove(this);
		}

		private void Update()
		{
			RibbonMessage.State state = this.state;
			if (state != RibbonMessage.State.Ready)
			{
				if (state == RibbonMessage.State.Show)
				{
					// A click zeroes the wait, so this frame falls through to Hide.
					if (Input.GetMouseButtonDown(0))
					{
						this.remainWait = 0f;
					}
					this.remainWait -= Time.deltaTime;
					if (this.remainWait > 0f)
					{
						AnimatorStateInfo currentAnimatorStateInfo = this.animator.GetCurrentAnimatorStateInfo(0);
						// Keeps waiting only while time remains and the animator is still in the
						// Show state.
						if (currentAnimatorStateInfo.IsName("Show"))
						{
							return;
						}
					}
					this.animator.Play("Hide");
					this.state = RibbonMessage.State.Hide;
				}
				else if (state == RibbonMessage.State.Hide)
				{
					AnimatorStateInfo currentAnimatorStateInfo2 = this.animator.GetCurrentAnimatorStateInfo(0);
					// Stays in Hide until the animator leaves the Hide state.
					if (currentAnimatorStateInfo2.IsName("Hide"))
					{
						return;
					}
					this.state = RibbonMessage.State.Ready;
					// With messages still queued, the object stays active and the next frame
					// dequeues from Ready.
					if (this.messageQueue.Count == 0)
					{
						base.gameObject.SetActive(false);
						return;
					}
				}
			}
			else
			{
				if (this.messageQueue.Count == 0)
				{
					return;
				}
				RibbonMessage.MessageInfo messageInfo = this.messageQueue.Dequeue();
				foreach (RibbonMessage.RibbonObj ribbonObj in this.ribbonObjList)
				{
					// Only the variant whose type exactly equals the message type gets the text
					// and shown objects; all other variants are hidden.
					if (ribbonObj.type == messageInfo.type)
					{
						FontManager.CheckDefaultFont(ribbonObj.text).text = messageInfo.text;
						foreach (GameObject shownObject in ribbonObj.objectList)
						{
							shownObject.SetActive(true);
						}
					}
					else
					{
						foreach (GameObject hiddenObject in ribbonObj.objectList)
						{
							hiddenObject.SetActive(false);
						}
					}
				}
				// For example, with the default delays and timeScale 2, the wait is 1 / 2 = 0.5 s
				// while another message is waiting, and 2 / 2 = 1 s when the queue is empty.
				this.remainWait = ((this.messageQueue.Count > 0) ? this.fastDelay : this.defaultDelay) / this.timeScale;
				this.animator.Play("Show");
				this.state = RibbonMessage.State.Show;
			}
		}

		public void JumpTime(float seconds)
		{
			// Divided by timeScale, the same way Update scales the wait.
			this.animator.Update(seconds / this.timeScale);
			this.remainWait -= seconds / this.timeScale;
		}

		public void SetTimeScale(float scale)
		{
			this.timeScale = scale;
			// The animator speed and the wait divisor change together.
			this.animator.speed = scale;
		}

		public bool IsComplete()
		{
			return false;
		}

		public void ShowRibbon()
		{
			base.transform.FindChildByName("Ribbon").SetActive(true);
		}

		public void HideRibbon()
		{
			base.transform.FindChildByName("Ribbon").SetActive(false);
		}

		/// <summary>
		/// Registry filled in Awake and pruned in OnDestroy; Get, Show and IsShown search it in
		/// insertion order.
		/// </summary>
		private static List<RibbonMessage> ribbonMessageList = new List<RibbonMessage>();

		[Serializable]
		public partial class RibbonObj
		{
			/// <summary>
			/// One visual variant: the flag it serves, the Text that receives the message, and the
			/// objects shown or hidden with it.
			/// </summary>
			public RibbonMessage.Type type;
			public Text text;
			public List<GameObject> objectList = new List<GameObject>();
		}

		public partial class MessageInfo
		{
			public readonly string text;
			public readonly RibbonMessage.Type type;
			public readonly IEnumerator showComplete;

			public MessageInfo(string text, RibbonMessage.Type type, IEnumerator showComplete)
			{
				this.text = text;
				this.type = type;
				this.showComplete = showComplete;
			}
		}
	}
}
