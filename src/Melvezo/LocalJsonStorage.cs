using System.IO;
using System.Text;
using UnityEngine;

using Newtonsoft.Json;

namespace Melvezo {

/// <summary>
/// Json형식을 저장하는 로컬 스토리지 객체
/// </summary>
public abstract class LocalJsonStorage : LocalStorage {
  public class Meta {
    public bool Valid;
    public int  Version;
  }

  /// <summary>
  /// Valid and Version are reset to false and -1 at the start of every Load.
  /// </summary>
  public Meta MetaData        = new Meta();
  public bool UseIndentedFormat;

  public override int LoadedVersion { get => MetaData.Version; }

  /// <summary>
  /// Writes {"Meta":{"Version":n},"Body":...} and overwrites the file each time. Exceptions are not
  /// caught here, and a normal finish always returns true.
  /// </summary>
  public override bool Save() {
    const string META_PROPERTY_NAME = "Meta";
    const string DATA_PROPERTY_NAME = "Body";

    using (var streamWriter = new JsonTextWriter(new StreamWriter(FullPath))) {
      {
        // 포매팅 레벨 설정
        streamWriter.Formatting = UseIndentedFormat
            ? Newtonsoft.Json.Formatting.Indented
            : Newtonsoft.Json.Formatting.None;

        // 그룹 블럭 시작
        streamWriter.WriteStartObject();

        // 메타 데이터 추가
        streamWriter.WritePropertyName(META_PROPERTY_NAME);
        // Meta must come before Body, because Load reads the properties in that fixed order.
        this.SerializeMetadata(streamWriter);

        // 서브 클래스 데이터 추가
        streamWriter.WritePropertyName(DATA_PROPERTY_NAME);
        this.Serialize(streamWriter);

        // 그룹 블럭 종료
        streamWriter.WriteEndObject();
      }
      streamWriter.Close();
    }

    return true;
  }

  public override bool Load() {
    // 복원하기 전에 기본값
    this.ResetMetaData();

    // A missing file leaves MetaData at Valid=false and Version=-1, and MakeDefault is not called.
    if (File.Exists(FullPath) == false) {
      return false;
    }

    var fileData = File.ReadAllText(FullPath);

    if (fileData.IsNullOrEmpty()) {
      // 파일 데이터가 없을 때 Json데이타가 없다
      return false;
    }

    // The file is opened a second time here, after the full-text read above.
    using (var stream = new StreamReader(FullPath))
    // 절대 때문에 using을 사용한다. 빼먹지 말자.
    using (var reader = new JsonTextReader(stream)) {
      try {
        // 메타 데이타 해석하다
        reader.Read();

        // 도큐먼트 시작
        reader.ReadStartObject();

        // 메타 블럭 커서 설정
        reader.BeginProperty("Meta");
        {
          // DeserializeMeta catches its own errors and only clears Valid, so a bad meta block ends
          // the load here without reaching the catch below.
          this.DeserializeMeta(reader);
        }
        // 읽어들인 메타 데이타 체크
        if (this.MetaData.Valid == false) {
          // 메타데이타가 이상하거나 일치하질 않으면
          return false;
        }

        // 데이타 블럭 커서까지 전진시키다.
        reader.BeginProperty("Body");
        {
          // 데이터 해석
          this.Deserialize(reader);
        }

        // 모든 Json 데이타를 해석하다. Meta, Body 프로퍼티를 읽고 블럭을 빠져나가는 역할을 하고
        reader.ScanEndObject();

        // Validate runs only after the whole document, including the closing brace, has parsed.
        this.Validate();
      } catch (System.Exception ex) {
        // 예외가 발생하면 기본 세팅으로 되돌린다
        Debug.LogException(ex);
        // Defaults are restored only when the meta block itself failed. A body failure after valid
        // meta keeps the read version and whatever the subclass had already filled in.
        if (this.MetaData.Valid == false) {
          this.ResetMetaData();
          this.MakeDefault();
        }
        return false;
      }
    }

    return true;
  }

  /// -------------------------------------------------------------------------
  /// 유효성 체크용함수: JSON에 데이타가 있는경우 조건에 맞는지 체크할때 활성화
  /// -------------------------------------------------------------------------
  protected virtual void Validate() {
  }

  private void ResetMetaData() {
    this.MetaData.Valid   = false;
    this.MetaData.Version = -1;
  }

  private void SerializeMetadata(JsonTextWriter w) {
    w.WriteStartObject();
    w.WriteProperty("Version", this.SaveVersion);
    w.WriteEndObject();
  }

  private void DeserializeMeta(JsonTextReader r) {
    try {
      // 메타데이타
      r.ReadStartObject();
      {
        // Valid is set to true only if Version and both braces read without throwing.
        r.ReadProperty("Version", out this.MetaData.Version);
      }
      r.ReadEndObject();

      // 체크
      this.MetaData.Valid = true;
    } catch (System.Exception ex) {
      Debug.LogError("LocalJsonStorage.DeserializeMeta(): " + ex);

      // 체크
      this.MetaData.Valid = false;
    }
  }

  /// <summary>
  /// Debug helper that logs every token with its depth and position.
  /// </summary>
  private void DumpTokens(StreamReader streamReader) {
    using (JsonTextReader reader = new JsonTextReader(streamReader)) {
      {
        // The underlying stream is left open so it can be rewound below and read again.
        reader.CloseInput = false;

        StringBuilder strb = new StringBuilder();
        while (reader.Read()) {
          strb.AppendLine(reader.Depth + ": " +
                          reader.LineNumber + ":" + reader.LinePosition + " / " +
                          reader.TokenType + " / " +
                          reader.Value + " / " +
                          reader.ValueType
                         );
        }
        Debug.Log(strb);
      }
    }

    streamReader.BaseStream.Seek(0, System.IO.SeekOrigin.Begin);
  }

  /// <summary>
  /// Json 문서를 구성하는 부분을 오버라이딩한다.
  /// 1. Property 명칭은 C# 식별자 규칙을 따른다. 간단하게 영문자, 숫자, 언더바로 구성
  /// 2. Property 로 { ... } 블럭
  /// 3. Property 로 [ ... ] 어레이
  /// </summary>
  protected abstract void Serialize(JsonTextWriter stream);
  /// <summary>
  /// The reader must consume exactly the Body value, because ScanEndObject expects the document's
  /// closing brace next.
  /// </summary>
  protected abstract void Deserialize(JsonTextReader stream);
}

} // namespace Melvezo
