/*
 * Reads stage entries whose type derives from StageDataBase and builds the opponent's deck from
 * the numbered OpponentCardName and OpponentCardLevel fields. The remaining fields are
 * deserialized through a separate default serializer, and the deck is then attached to the result.
 * Cards that are unknown or above their maximum level are logged and left out.
 */
using EvtaRel;
using EvtaRel.Data;
using EvtaRel.Duel;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System;
using System.Collections.Generic;
using UnityEngine;

namespace ZenviRen.Data {
    // 스테이지 테이블 json Converter
    // Deck 명시를 위해 json 포맷 변경시 이 로더도 변경해야 함.
    public class StageDataConverter : JsonConverter {
        private JsonSerializer serializer;

        public StageDataConverter() {
            // 이 변환기를 모르는 직렬화기: ToObject가 ReadJson으로 되돌아오지 않는다.
            this.serializer = JsonSerializer.CreateDefault();
        }

        /// <summary>
        /// Read-only converter; the serializer will not call WriteJson.
        /// </summary>
        public override bool CanWrite {
            get { return false; }
        }

        public override void WriteJson(JsonWriter writer, object value, JsonSerializer serializer) {
            throw new NotSupportedException();
        }

        public override object ReadJson(JsonReader reader, Type objectType, object existingValue, JsonSerializer serializer) {
            JObject jsonObject = JObject.Load(reader);
            List<CardInfo> deckCards = new List<CardInfo>();
            int index = 1;
            // Slots run from 1 to Deck.MaxCardCount inclusive; empty slots are skipped, so the
            // deck can be shorter.
            while (index <= Deck.MaxCardCount) {
                string cardName = (string)jsonObject["OpponentCardName" + index];
                if (cardName == null) {
                    ++index;
                    continue;
                }
                int? cardLevel = (int?)jsonObject["OpponentCardLevel" + index];
                // A missing level defaults to 1.
                cardLevel = !cardLevel.HasValue ? 1 : cardLevel.Value;
                CardData cardData = DB.CardDataRepository.GetCardData(cardName);

                if (cardData == null) {
                    Debug.LogError(string.Format("{0}.card {1} not exist in CardData", objectType, cardName));
                    ++index;
                    continue;
                }
                // A card whose level is above maxCardLevel is logged and dropped, not clamped.
                if (cardData.maxCardLevel < cardLevel.Value) {
                    Debug.LogError(string.Format("{0}.card {1} level {2} over maxlevel {3}", objectType, cardName, cardLevel, cardData.maxCardLevel));
                    ++index;
                    continue;
                }
                deckCards.Add(new CardInfo(cardName, cardLevel.Value));
                ++index;
            }

            object stageData = jsonObject.ToObject(objectType, this.serializer);
            StageDataBase stageBase = (StageDataBase)stageData;
            // The deck gets an empty name and uses the leader read from the same entry, so
            // ToObject must run first.
            stageBase.OpponentDeck = new DeckInfo(string.Empty, stageBase.OpponentLeader, deckCards);

            return stageData;
        }

        public override bool CanConvert(Type objectType) {
            // Also matches subclasses of StageDataBase.
            return typeof(StageDataBase).IsAssignableFrom(objectType);
        }
    }
}
