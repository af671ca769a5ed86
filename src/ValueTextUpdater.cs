/*
 * Shows an integer on a UI Text that counts up or down to each new value, and floats a signed
 * difference label ("+25", "-10") for each change. UpdateValue queues the difference and tweens
 * the main number, while a coroutine started in Awake takes differences off the queue one at a
 * time and animates pooled copies of diffText. Only one difference label moves at a time, guarded
 * by diffIsMoving. Skip ends every running tween and shows the final value at once.
 */
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;
using Sirenix.OdinInspector;
using Melvezo;
using ZenviRen;
using ZenviRen.Localization;
using ZenviRen.Sound;
using IxmeZa;
using Presentation = ZenviRen.Presentation;

public partial class ValueTextUpdater : MVUIPartBehaviour
{
    [FoldoutGroup("Object Link"), Indent, SerializeField] private Text valueText;

    [FoldoutGroup("Object Link"), Indent, SerializeField] private Text diffText;

    /// <summary>
    /// Composite format with {0} for the localized number; when empty, the number is shown bare.
    /// </summary>
    [FoldoutGroup("Object Link"), Indent, SerializeField] private string valueFormat;

    [FoldoutGroup("Direction Link"), Indent, SerializeField] private float valueChangeDuration;

    [FoldoutGroup("Direction Link"), Indent, SerializeField] private Transform diffMoveStart;

    /// <summary>
    /// Offset added to the start position to get where a difference label moves to.
    /// </summary>
    [FoldoutGroup("Direction Link"), Indent, SerializeField] private Vector3 diffMoveEnd;

    [FoldoutGroup("Direction Link"), Indent, SerializeField] private Ease diffMoveEase;

    [FoldoutGroup("Direction Link"), Indent, SerializeField] private float diffMoveDuration;

    [FoldoutGroup("Direction Link"), Indent, SerializeField] private float diffWaitDuration;

    [FoldoutGroup("Direction Link"), Indent, SerializeField] private float diffAlphaDuration;



    [FoldoutGroup("Test"), Indent, SerializeField] private int testValue;

    /// <summary>
    /// Reuses copies of the diffText template; Despawn destroys a text instead of keeping it once
    /// more than ten are idle, so at most eleven stay idle.
    /// </summary>
    private class Pool
    {
        private List<Text> list = new List<Text>();
        private List<Text> usedList = new List<Text>();
        public Text Origianl;

        public Text Spawn()
        {
            Text text = null;

            if (list.Count > 0)
                text = list.RemoveLast();
            else
                text = Object.Instantiate(Origianl, Origianl.transform.parent, false);

            usedList.Add(text);

            return text;
        }

        public void Despawn(Text text)
        {
            text.SetActive(false);
            usedList.Remove(text);

            // When list.Count is 10 the text is still kept, so the idle list can reach eleven.
            if (list.Count > 10)
                text.gameObject.Destroy();
            else
                list.Add(text);
        }

        public List<Text> GetUsedList()
        {
            return usedList;
        }
    }

    private Pool pool = new Pool();
    private int currentValue;
    public int CurrentValue { get { return currentValue; } }

    /// <summary>
    /// Label from the last DiffDirection start, which is hurried along when a newer difference
    /// arrives.
    /// </summary>
    private Text beforeText;
    private bool diffIsMoving;
    private Queue<int> diffQueue = new Queue<int>();

    private bool isInit;

    protected override void Awake()
    {
        base.Awake();

        this.diffText.CheckDefaultFont().text = string.Empty;

        this.valueText.supportRichText = true;
        this.diffText.supportRichText = true;
        this.pool.Origianl = this.diffText;

        // Starts the loop that drains diffQueue; it never exits.
        Chore.Execute(ShowDiffCoroutine());
    }

    public void Skip()
    {
        // DOTween Kill
        ActiveTweenPool.Instance.Kill(this.GetHashCode(), false);

        // currentValue already holds the latest target, so the counter jumps straight to it.
        this.SetValue(currentValue);

        List<Text> usedList = this.pool.GetUsedList();
        // Despawn removes the text from usedList, so this loop shrinks the list until it is empty.
        while (usedList.Count > 0)
        {
            Text text = usedList[0];

            // DOTween Kill
            ActiveTweenPool.Instance.Kill(text.GetHashCode(), false);

            this.pool.Despawn(text);
        }

        this.beforeText = null;
        this.diffIsMoving = false;
    }

    public void SetValueFormat(string format)
    {
        this.valueFormat = format;
    }

    public void InitValue(int value)
    {
        this.currentValue = value;

        this.SetValue(value);
    }

    public void UpdateValue(int value, UISound sound = UISound.MoneyCount)
    {
        // The first call only shows the value, with no count animation, difference label or sound.
        if (this.isInit == false)
        {
            this.InitValue(value);
            this.isInit = true;

            return;
        }

        // The count starts from the previous target, not from the number on screen. If 100→150 is
        // mid-count and 200 arrives, the display jumps to 150 and counts to 200.
        float originalValue = currentValue;
        int diffValue = value - this.currentValue;

        // A zero difference makes no label and no sound, but the tween below still runs.
        if (diffValue != 0)
        {
            this.diffQueue.Enqueue(diffValue);

            SoundModule.PlayUISound(sound, gameObject);
        }

        ActiveTweenPool.Instance.Kill(this.GetHashCode(), false);

        Sequence sequence = DOTween.Sequence();
        sequence.Append(DOTween.To(() => originalValue, x => originalValue = x, value, this.valueChangeDuration).SetEase(Ease.OutCubic));
        // The cast truncates, so intermediate frames show whole numbers.
        sequence.OnUpdate(() => { SetValue((int)originalValue); });
        sequence.Play();

        ActiveTweenPool.Instance.Add(this.GetHashCode(), sequence);
        Presentation.Holder.Add(sequence);

        this.currentValue = value;
    }

    private void SetValue(int value)
    {
        string result = GetLocaleValue(value);

        if (this.valueFormat != string.Empty)
            this.valueText.CheckDefaultFont().text = string.Format(this.valueFormat, result);
        else
            this.valueText.CheckDefaultFont().text = result;
    }

    public static string GetLocaleValue(int value)
    {
        string result = value.ToString();

        // Only strings longer than five characters get group separators. 123456 and -12345
        // qualify; 99999 does not.
        if(result.Length > 5)
        {
            // Turns a locale such as "en_US" into the culture name "en-us".
            string culture = NPA.NPAccount.Instance.getLocale().ToString().ToLower().Replace("_", "-");
            System.Globalization.NumberFormatInfo provider = new System.Globalization.CultureInfo(culture, false).NumberFormat;
            // With zero decimal digits the "N" format gives, for example, "123,456" for en-us.
            provider.NumberDecimalDigits = 0;

            result = value.ToString("N", provider);
        }

        return result;
    }

    private IEnumerator ShowDiffCoroutine()
    {
        int diffValue;
        Text text;

        while (true)
        {
            if (this.diffQueue.Count == 0)
            {
                yield return null;
                continue;
            }

            diffValue = this.diffQueue.Dequeue();
            text = this.pool.Spawn();

            // A newer difference is waiting, so the label still moving is restarted without its
            // fade delay to make way sooner.
            if (this.diffIsMoving)
            {
                if (this.beforeText != null && this.beforeText != text && this.beforeText.isActiveAndEnabled)
                    this.DiffDirection(this.beforeText);
            }

            // diffIsMoving is cleared by DiffDirection's callback when the move part ends.
            while (this.diffIsMoving)
                yield return null;

            text.SetActive(true);
            text.transform.localPosition = this.diffMoveStart != null ? this.diffMoveStart.localPosition : this.pool.Origianl.transform.localPosition;
            // Negative numbers carry their own minus sign, so only positive values get "+".
            text.CheckDefaultFont().text = (diffValue <= 0 ? string.Empty : "+") + diffValue;
            text.color = this.diffColor;

            this.DiffDirection(text, true);
            this.beforeText = text;
        }
    }

    private void DiffDirection(Text text, bool isDelay = false)
    {
        Sequence sequence;
        Vector3 startPos;

        startPos = this.diffMoveStart != null ? this.diffMoveStart.localPosition : this.pool.Origianl.transform.localPosition;
        ActiveTweenPool.Instance.Kill(text.GetHashCode(), false);
        sequence = DOTween.Sequence();
        sequence.Append(text.transform.DOLocalMove(startPos + this.diffMoveEnd, this.diffMoveDuration).SetEase(this.diffMoveEase));
        // The next queued label can start from here, while this one is still fading.
        sequence.AppendCallbackFix(() => { this.diffIsMoving = false; });
        // The hold before fading applies only to a fresh label, not to one being hurried along.
        sequence.Append(DOTween.ToAlpha(() => text.color, x => text.color = x, 0f, this.diffAlphaDuration).SetEase(Ease.InCirc).SetDelay(isDelay == false ? 0f : this.diffWaitDuration));
        sequence.OnComplete(() => { this.pool.Despawn(text); });
        sequence.Play();

        // Keyed by the text's hash so Skip and later calls can kill this label's tween.
        ActiveTweenPool.Instance.Add(text.GetHashCode(), sequence);
        Presentation.Holder.Add(sequence);

        // Set after Play so the flag is true until the callback at the end of the move part clears
        // it.
        this.diffIsMoving = true;
    }
}
