/*
 * Recycles CollectionsCardSlot objects cloned from a Sample child, parking idle ones inactive
 * under the Slots transform. There are two separate schemes: a FIFO queue used by Spawn() and
 * Spawn(int) with Despawn, and a dictionary keyed by card name used by Spawn(cardData, have) with
 * Despawn2. A slot returned through one scheme is only reused by that scheme. Awake publishes the
 * pool through the static Instance.
 */
using Melvezo;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using ZenviRen.UI;
using EvtaRel.Data;


namespace ZenviRen.UI.DeckEditor
{
    public class CollectionsCardSlotPool : MVUIPartBehaviour
    {
        [SceneObject("./Sample")]
        CollectionsCardSlot sample;

        [SceneObject("./Slots")]
        Transform slots;

        Queue<CollectionsCardSlot> pool = new Queue<CollectionsCardSlot>();

        /// <summary>
        /// Each card name maps to at most one idle slot, and a null value means no idle slot for
        /// that name. Keys are only nulled, never removed.
        /// </summary>
        Dictionary<string, CollectionsCardSlot> dic = new Dictionary<string, CollectionsCardSlot>();

        static CollectionsCardSlotPool instance;
        public static CollectionsCardSlotPool Instance { get { return instance; } }

        protected override void Awake()
        {
            base.Awake();

            // Instance stays null until Awake runs, and a later pool's Awake replaces it.
            instance = this;
        }

        public CollectionsCardSlot Spawn(CardData cardData, bool have)
        {
            CollectionsCardSlot result = null;

            // Despawn2 of a slot for card A sets dic["A"] to that slot, and this branch then takes
            // it back and sets dic["A"] to null.
            if (cardData != null && dic.ContainsKey(cardData.name) && dic[cardData.name] != null)
            {
                string nameKey = cardData.name;

                result = dic[nameKey];
                dic[nameKey] = null;
            }
            else
            {
                // Otherwise the first idle slot for any card name is taken, in the dictionary's
                // enumeration order, before a new clone is made.
                string nameKey = null;
                foreach (var item in dic.Keys)
                {
                    if (dic[item] != null)
                    {
                        nameKey = item;
                        break;
                    }
                }

                if (nameKey != null)
                {
                    result = dic[nameKey];
                    dic[nameKey] = null;
                }
                else
                {
                    result = GameObject.Instantiate(sample.gameObject).GetComponent<CollectionsCardSlot>();
                }
            }

            // Reused and new slots alike are activated and filled here.
            result.SetActive(true);
            result.SetData(cardData, have);

            return result;
        }
        /// <summary>
        /// Returns the slot without activating it or setting its data, so the caller must do both.
        /// </summary>
        public CollectionsCardSlot Spawn()
        {
            if (pool.Count > 0)
 
                return pool.Dequeue();
                
            else
                return GameObject.Instantiate(sample.gameObject).GetComponent<CollectionsCardSlot>();
        }

        public List<CollectionsCardSlot> Spawn(int count)
        {
            List<CollectionsCardSlot> list = new List<CollectionsCardSlot>();
            // A count of zero or less returns an empty list.
            for (; count > 0; count--)
            {
                if (pool.Count > 0)

                    list.Add(pool.Dequeue());

                else
                    list.Add(GameObject.Instantiate(sample.gameObject).GetComponent<CollectionsCardSlot>());
            }
            return list;
        }

        /// <summary>
        /// Keeps at most one idle slot per card name. If a second slot for a name that already has
        /// an idle slot is returned, it is destroyed rather than kept.
        /// </summary>
        public void Despawn2(CollectionsCardSlot slot)
        {
            slot.SetActive(false);
            slot.transform.SetParent(slots);

            if (dic.ContainsKey(slot.CardName))
            {
                if (dic[slot.CardName] == null)
                {
                    dic[slot.CardName] = slot;
                }
                else
                    Destroy(slot.gameObject);
            }
            else
            {
                dic.Add(slot.CardName, slot);
            }
        }

        /// <summary>
        /// Puts the slot only in the queue, so Spawn(cardData, have) never reuses it.
        /// </summary>
        public void Despawn(CollectionsCardSlot slot)
        {
            pool.Enqueue(slot);
            slot.SetActive(false);
            slot.transform.SetParent(slots);
        }
        public void Despawn(List<CollectionsCardSlot> list)
        {
            foreach (var item in list)
            {
                pool.Enqueue(item);
                item.SetActive(false);
                item.transform.SetParent(slots);
            }
        }
    }
}
