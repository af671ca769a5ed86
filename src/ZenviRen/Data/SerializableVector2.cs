/*
 * JSON으로 저장된 값 두 가지를 Unity의 Vector2, Vector3, Color로 암시적으로 바꾼다. 두 변환 모두 null을 0 벡터나 흰색으로 바꾸므로,
 * 데이터에서 항목이 null이어도 쓰는 쪽이 따로 확인하지 않아도 된다.
 */
namespace ZenviRen.Data
{
    using System;
    using Newtonsoft.Json;
    using UnityEngine;

    /// <summary>
    /// JSON으로 저장되는 2차원 값 (디자인 데이터의 위치, 크기). Vector2/Vector3로 바로 쓰인다 (z는 0).
    /// </summary>
    [Serializable]
    public class SerializableVector2
    {
        [JsonProperty] public float x;
        [JsonProperty] public float y;

        /// <summary>
        /// (0, 0)을 만든다. EntranceData의 필드 초기값도 이 생성자다.
        /// </summary>
        public SerializableVector2()
        {
        }

        public SerializableVector2(float x, float y)
        {
            this.x = x;
            this.y = y;
        }

        public static implicit operator Vector2(SerializableVector2 value)
        {
            return value == null ? Vector2.zero : new Vector2(value.x, value.y);
        }

        /// <summary>
        /// 예: (3, 4)는 Vector3(3, 4, 0)이 된다.
        /// </summary>
        public static implicit operator Vector3(SerializableVector2 value)
        {
            return value == null ? Vector3.zero : new Vector3(value.x, value.y, 0f);
        }
    }

    /// <summary>
    /// JSON으로 저장되는 색 (0~1). 값이 없으면 흰색.
    /// </summary>
    [Serializable]
    public class SerializableColor
    {
        /// <summary>
        /// 필드 초기값이 1이라 JSON에 없는 성분은 1로 남는다. 예: {"r":0.5}는 (0.5, 1, 1, 1)이 된다.
        /// </summary>
        [JsonProperty] public float r = 1f;
        [JsonProperty] public float g = 1f;
        [JsonProperty] public float b = 1f;
        [JsonProperty] public float a = 1f;

        public static implicit operator Color(SerializableColor value)
        {
            return value == null ? Color.white : new Color(value.r, value.g, value.b, value.a);
        }
    }
}
