using UnityEngine.Playables;

namespace Melvezo {

/// <summary>
/// Thin wrappers that keep call sites on one Play and Pause signature.
/// </summary>
public class Compatible {
  // 5.3 play method에서 5.6 play method로 변경됨
  public static void PlayablePlay<U>(U playable) where U : struct, IPlayable { playable.Play(); }
  public static void PlayablePause<U>(U playable) where U : struct, IPlayable { playable.Pause(); }
}
} // namespace Melvezo
