using System.IO;
using UnityEngine;

namespace Melvezo {

/// <summary>
/// 로컬 세이브 매체
/// </summary>
public abstract class LocalStorage {
  /// ------------------------------------------------------------------------------
  /// 세이브 파일 상대 경로
  /// ------------------------------------------------------------------------------
  public abstract string SavePath { get; }

  public virtual string BasePath { get => Application.persistentDataPath; }
  /// <summary>
  /// Relative SavePath is joined onto BasePath, which subclasses may override to move every save
  /// file at once.
  /// </summary>
  public string FullPath         { get => Path.Combine(BasePath, SavePath); }

  /// <summary>
  /// SaveVersion is what gets written; LoadedVersion is what was read back, so comparing them tells
  /// a subclass whether migration is needed.
  /// </summary>
  public virtual int SaveVersion   { get => 1; }
  public virtual int LoadedVersion { get => 1; }

  public void Delete() {
    File.Delete(FullPath);
  }

  /// <summary>
  /// 파일을 새로 만들어야 할 때 초기화 전에 이 메소드를 호출
  /// </summary>
  public virtual void MakeDefault() { }

  public abstract bool Save();

  public abstract bool Load();
}

} // namespace Melvezo
