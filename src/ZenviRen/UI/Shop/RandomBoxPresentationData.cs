using DG.Tweening;
using UnityEngine;

/// <summary>
/// The tuning values of the card-pack opening presentation, kept on the object of RandomBoxMainPresentation
/// and handed to the presentations and their card items.
/// </summary>
public class RandomBoxPresentationData : MonoBehaviour
{
    // Card move
    public float CardMoveRadius = 1000f;
    public float CardMoveHeight = 200f;
    public float CardMoveDuration = 0.3f;
    public Ease CardMoveEase = Ease.OutCubic;

    // Rotate
    public float RotateTime = 0.5f;
    public Ease RotateEasing = Ease.OutCubic;

    // Floating
    public float CardFloatingPeriod = 2f;
    public float CardFloatingX = 0f;
    public float CardFloatingY = 10f;
    public Ease CardFloatingEase = Ease.InOutSine;
    public float ShardFloatingPeriod = 2.5f;
    public float ShardFloatingX = 5f;
    public float ShardFloatingY = 15f;
    public Ease ShardFloatingEase = Ease.InOutSine;

    // Camera shake
    public float FirstShakeDuration = 0.5f;
    public float FirstShakeStrength = 10f;
    public int FirstShakeVibrator = 10;
    public float ShakeDuration = 0.3f;
    public float ShakeStrength = 5f;
    public int ShakeVibrator = 10;
}
